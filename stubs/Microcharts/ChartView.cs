// Stand-in for Microcharts.Droid.ChartView: the Android view that holds a chart; the device screen lists its bars.
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Microcharts.Droid
{
    public class ChartView : View
    {
        public ChartView(Context context) : base(context)
        {
        }

        public BarChart Chart { get; set; }

        // Each bar as label=value, its colour, and its value label when one shows.
        public override string Describe()
        {
            if (Chart == null || Chart.Entries == null)
                return base.Describe();
            return "bars: " + string.Join(", ", Chart.Entries.Select(entry => string.Format(CultureInfo.InvariantCulture,
                "{0}={1} #{2:X2}{3:X2}{4:X2}{5}", entry.Label, entry.Value, entry.Color.Red, entry.Color.Green, entry.Color.Blue,
                string.IsNullOrWhiteSpace(entry.ValueLabel) ? "" : " [" + entry.ValueLabel + "]")));
        }
    }
}
