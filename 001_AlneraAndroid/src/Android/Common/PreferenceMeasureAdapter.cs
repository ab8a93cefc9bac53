/*
 * Shows a radio-style picker of measure numbers, one row per number, with the row at
 * LastSelectedIndex checked and highlighted. Each number is shown as the text of a resource lookup
 * rather than as digits. Row clicks reach subscribers through ItemClickMenu with the row position,
 * and LastSelectedIndex is left for the caller to update.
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
    public class PreferenceMeasureAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClickMenu;
        public List<int> measureNumbers = new List<int>();
        private IUIService uiService;
        public int LastSelectedIndex;

        public PreferenceMeasureAdapter(List<int> measureNumbers, int index)
        {
            // This service is used only by OnBindViewHolder, to turn each number into its display
            // text.
            uiService = new UIService();
            this.measureNumbers = measureNumbers;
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


            // The number becomes the resource key as its decimal string, so 12 is looked up under
            // the key "12", and whatever GetResourceValue returns for it is shown.
            vh.pickerTV.Text = uiService.GetResourceValue(Convert.ToString(measureNumbers[position]));

        }

        public override int ItemCount
        {
            get { return measureNumbers.Count; }
        }


        void OnMenuClick(int position)
        {
            if (ItemClickMenu != null)
                ItemClickMenu(this, position);
        }

    }
}
