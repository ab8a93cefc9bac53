/*
 * Supplies a RecyclerView with one radio-style row per StoreModel, showing each model's
 * hierarchyName and highlighting the row at LastSelectedIndex. A row click travels from
 * PickerViewHolder to OnClick and out through ItemClick with the row position. The adapter never
 * changes LastSelectedIndex itself, so the highlight and SelectedItem move only when the caller
 * updates it and rebinds.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Android.Util;
using Android.Net.Wifi;

using Android.Runtime;
using ALNERA.Services;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Graphics;


using Entry = Microcharts.Entry;
using SkiaSharp;
using Microcharts;
using Android.Text;

namespace ALNERA.Android.Common
{
    public class PickerModelAdapterStore : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// This is the row position treated as selected. It is not range-checked, so a value
        /// outside the list leaves every row unhighlighted.
        /// </summary>
        public int LastSelectedIndex;

        List<StoreModel> PickerItems;

        public PickerModelAdapterStore(List<StoreModel> StoreModel, int Index)
        {
            PickerItems = StoreModel;
            LastSelectedIndex = Index;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PanelSetupPicker, parent, false);
            PickerViewHolder vh = new PickerViewHolder(itemView, OnClick);
            return vh;
        }


        /// <summary>
        /// Indexes the list directly, so reading this with LastSelectedIndex out of range, such as
        /// -1, throws.
        /// </summary>
        public StoreModel SelectedItem { get { return PickerItems[LastSelectedIndex]; } }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PickerViewHolder vh = holder as PickerViewHolder;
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


            vh.pickerTV.Text = PickerItems[position].hierarchyName;

        }


        public override int ItemCount
        {
            get { return PickerItems.Count; }
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

    }
}
