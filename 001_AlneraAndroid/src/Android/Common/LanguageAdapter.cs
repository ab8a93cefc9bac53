/*
 * RecyclerView adapter for a single-choice language list. Each row shows a language's display name
 * with a radio button, and the row at LastSelectedIndex is checked and highlighted. Row taps from
 * the holders are forwarded as ItemClickLanguages with the row position; the adapter itself never
 * changes LastSelectedIndex on a tap.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using System.Linq;
using Android.Support.V7.Widget;
using ALNERA.Services;
using Android.Graphics;

namespace ALNERA.Android.Common
{
    class LanguageAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClickLanguages;
        public int LastSelectedIndex;

        public List<LaunchAppLanguageCode> languageModelList = new List<LaunchAppLanguageCode>();

        private int count;

        public override int ItemCount
        {
            get
            {
                return languageModelList.Count;
            }
        }
        /// <summary>
        /// Null for an empty list; otherwise the row at LastSelectedIndex, which must lie within
        /// the list.
        /// </summary>
        public LaunchAppLanguageCode SelectedItem
        {
            get
            {
                if (languageModelList.Count <= 0)
                    return null;
                return languageModelList[LastSelectedIndex];
            }
        }

        public LanguageAdapter(List<LaunchAppLanguageCode> languageCodes, int index)
        {
            this.languageModelList = languageCodes;
            this.LastSelectedIndex = index;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.picker_item, parent, false);
            PickerViewHolder viewholder = new PickerViewHolder(itemView, OnMenuClick);
            return viewholder;

        }

        /// <summary>
        /// Every bind sets both the checked state and the background, because a recycled holder
        /// keeps whatever its previous bind gave it.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = holder as PickerViewHolder;
            if (position == LastSelectedIndex)
            {
                itemHolder.pickerRadioBtn.Checked = true;
                itemHolder.ItemView.SetBackgroundColor(Color.LightBlue);
            }
            else
            {
                itemHolder.pickerRadioBtn.Checked = false;
                itemHolder.ItemView.SetBackgroundColor(Color.Rgb(226, 241, 243));
            }
            itemHolder.pickerTV.Text = languageModelList[position].DisplayName;
        }

        /// <summary>
        /// Given to each holder as its click callback; with no subscriber a tap does nothing.
        /// </summary>
        void OnMenuClick(int position)
        {
            if (ItemClickLanguages != null)
            {
                ItemClickLanguages(this, position);
            }

        }
    }
}
