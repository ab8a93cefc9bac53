/*
 * Binds a menu row's label and checkbox and forwards clicks on the row to the adapter's callback
 * with the row's adapter position.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

namespace ALNERA.Android.Common
{
    public class PreferenceMenuViewHolder : RecyclerView.ViewHolder
    {
        public TextView menuLabel { get; private set; }
        public CheckBox menuChkbx { get; private set; }


        Action<int> _listener;

        public PreferenceMenuViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            menuLabel = itemView.FindViewById<TextView>(Resource.Id.menuTV);
            menuChkbx = itemView.FindViewById<CheckBox>(Resource.Id.menuCB);
            _listener = listener;
            itemView.Click += (sender, e) =>
            {
                // AdapterPosition is NoPosition while the holder is detached from the data, for
                // example after a removal. Such clicks are dropped instead of passing -1.
                int position = AdapterPosition;
                if (position != RecyclerView.NoPosition)
                    _listener(position);
            };
        }
    }
}
