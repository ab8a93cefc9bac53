// Stand-in for Microcharts: the bar chart entries and settings that the occupancy dashboard hands to its ChartView.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public enum Orientation { Vertical }

    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; private set; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
    }

    /// <summary>
    /// Holds settings only and never draws, unlike a Microcharts chart, which renders through Draw.
    /// </summary>
    public class BarChart
    {
        public IEnumerable<Entry> Entries { get; set; }
        public SKColor BackgroundColor { get; set; }
        public float LabelTextSize { get; set; }
        public SKColor LabelColor { get; set; }
        public Orientation LabelOrientation { get; set; }
        public Orientation ValueLabelOrientation { get; set; }
        public byte BarAreaAlpha { get; set; }
        public TimeSpan AnimationDuration { get; set; }
    }
}
