/*
 * Shows the outlook-for-today preference options as radio-style picker rows, each labeled with the
 * model's Value, with the row at LastSelectedIndex checked and tinted. Rows use PickerViewHolder,
 * whose clicks arrive in OnMenuClick and are raised through ItemClickMenu with the layout
 * position. The adapter leaves LastSelectedIndex unchanged, so the caller updates it and rebinds
 * to move the selection.
 */
using System;

using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Runtime;

using Android.Views;
using System.Collections.Generic;
using Android.Graphics;
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    public class PreferenceOutlookAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClickMenu;
        public List<OutlookForTodayPreferenceModel> outlookItems = new List<OutlookForTodayPreferenceModel>();
        public int LastSelectedIndex;
        int count = 0;

        public PreferenceOutlookAdapter(List<OutlookForTodayPreferenceModel> outlookItems, int index)
        {
            this.outlookItems = outlookItems;
            LastSelectedIndex = index;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PanelSetupPicker, parent, false);
            PickerViewHolder vh = new PickerViewHolder(itemView, OnMenuClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            PickerViewHolder vh = holder as PickerViewHolder;
            // Both branches set the checked state and the background explicitly, because holders
            // are recycled and would otherwise keep a previous row's look.
            if (position == LastSelectedIndex)
            {
                vh.pickerRadioBtn.Checked = true;
                vh.ItemView.SetBackgroundColor(Color.LightBlue);
            }
            else
            {
                vh.pickerRadioBtn.Checked = false;
                vh.ItemView.SetBackgroundColor(Color.Rgb(226, 241, 243));
            }


            vh.pickerTV.Text = outlookItems[position].Value;



        }

        public override int ItemCount
        {
            get { return (outlookItems.Count); }
        }


        void OnMenuClick(int position)
        {
            if (ItemClickMenu != null)
                ItemClickMenu(this, position);
        }
    }
}
