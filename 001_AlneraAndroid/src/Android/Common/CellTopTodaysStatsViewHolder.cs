/*
 * Caches the time and traffic labels of one row of the cell_activitylogexecution layout, which
 * TodaysStatsAdapter inflates, so binding can set their text without repeating view lookups. Those
 * ids must exist in that layout, or FindViewById yields null and setting Text during binding
 * fails.
 */
using System;
using Android.Support.V7.Widget;
using Android.App;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.Widget;
using SkiaSharp;
using Microcharts;

namespace ALNERA.Android.Common
{
    public class CellTopTodaysStatsViewHolder : RecyclerView.ViewHolder
    {
        private IUIService uiService;
        public TextView timeValueTv { get; private set; }
        public TextView trafficValueTv { get; private set; }
        public RecyclerView horizontalRecyclerview { get; private set; }

        // Get references to the views of the cell layout
        public CellTopTodaysStatsViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            // Locate and cache view references:
            timeValueTv = itemView.FindViewById<TextView>(Resource.Id.fragment_todaystats_label2);
            trafficValueTv = itemView.FindViewById<TextView>(Resource.Id.fragment_todaystats_label3);


        }
    }
}
