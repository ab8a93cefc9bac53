/*
 * Holds a preference row's label and calls the given listener with the row's layout position
 * whenever the row view is clicked.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

namespace ALNERA.Android.Common
{
    public class PreferenceViewHolder : RecyclerView.ViewHolder
    {
        public TextView preferenceLabel { get; private set; }
        
        public PreferenceViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            preferenceLabel = itemView.FindViewById<TextView>(Resource.Id.PreferenceTV);
            itemView.Click += (sender, e) => listener(base.LayoutPosition);
        }
    }
}
