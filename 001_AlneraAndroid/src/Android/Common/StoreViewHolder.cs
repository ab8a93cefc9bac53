/*
 * Holds a store row's level label and store-name label and reports a click on the row to the
 * listener with its layout position, which StoreSelectionAdapter raises as ItemClick.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

namespace ALNERA.Android.Common
{
    public class StoreViewHolder : RecyclerView.ViewHolder
    {
        public TextView topLabel { get; private set; }
        public TextView bottomLabel { get; private set; }
        
        public StoreViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            topLabel = itemView.FindViewById<TextView>(Resource.Id.Label);
            bottomLabel = itemView.FindViewById<TextView>(Resource.Id.StoreName);
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }
    }
}
