/*
 * Holds the label and radio button of a picker row and reports row clicks with the row's layout
 * position. The listener is wired to the row view only. The radio button has its own handler,
 * which flips its Selected flag; that flag is separate from the Checked flag the adapters set
 * while binding.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Util;

namespace ALNERA.Android.Common
{
    public class PickerViewHolder : RecyclerView.ViewHolder
    {
        public RadioButton pickerRadioBtn { get; private set; }
        public TextView pickerTV { get; private set; }
        
        public PickerViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            pickerTV = itemView.FindViewById<TextView>(Resource.Id.radioTV);
            pickerRadioBtn = itemView.FindViewById<RadioButton>(Resource.Id.radiobtn);

            itemView.Click += (sender, e) => listener(base.LayoutPosition);
            pickerRadioBtn.Click += RadioButtonClick;
            pickerRadioBtn.Selected = false;
        }

        void RadioButtonClick(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            if (radioButton.Selected)
            {
                radioButton.Selected = false;
            }
            else
            {
                radioButton.Selected = true;
            }
        }
    }
}
