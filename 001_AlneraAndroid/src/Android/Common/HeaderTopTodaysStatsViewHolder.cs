/*
 * Caches the three header labels of the today's-stats header layout and turns a tap on the header
 * row into a call to the supplied listener with the row's position.
 */
using System;
using Android.Support.V7.Widget;
using Android.App;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace ALNERA.Android.Common
{
    public class HeaderTopTodaysStatsViewHolder : RecyclerView.ViewHolder
    {
        private IUIService uiService;
        public TextView topHeaderTv1 { get; private set; }
        public TextView timeHeaderTv { get; private set; }
        public TextView trafficHeaderTv { get; private set; }

        // Get references to the views of the header layout
        public HeaderTopTodaysStatsViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            // Locate and cache view references:
            topHeaderTv1 = itemView.FindViewById<TextView>(Resource.Id.fragment_todaystats_headerLabel1);
            timeHeaderTv = itemView.FindViewById<TextView>(Resource.Id.fragment_todaystats_headerLabel2);
            trafficHeaderTv = itemView.FindViewById<TextView>(Resource.Id.fragment_todaystats_headerLabel3);

            // LayoutPosition is read at tap time, so it matches the row's current place; listener
            // is invoked without a null check and must be supplied.
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }

    }
}
