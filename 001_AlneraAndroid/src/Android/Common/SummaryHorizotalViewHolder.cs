using System;
using Android.App;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;

namespace ALNERA.Android.Common
{
    public class SummaryHorizotalViewHolder : RecyclerView.ViewHolder
    {
        public TextView cellLabel { get; private set; }
        // Get references to the views of the cell layout
        public SummaryHorizotalViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            // Locate and cache view references:
            cellLabel = itemView.FindViewById<TextView>(Resource.Id.summaryCellLabel);
            // LayoutPosition is read at tap time, so a recycled holder reports the row it shows
            // now.
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }

    }
}
