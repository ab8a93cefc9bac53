/*
 * Shows CommentModel entries as a single-choice list, each labelled with CommentName. The row
 * whose position equals LastSelectedIndex is checked with a light blue background, and every other
 * row is unchecked on a fixed pale tint. Holders are PickerViewHolder instances inflated from
 * cell_notificatopn and given OnMenuClick, which relays the position to ItemClickComment
 * subscribers. The adapter never updates LastSelectedIndex itself, so moving the selection needs a
 * caller to set it and rebind.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ALNERA.Services;
using Android.Support.V7.Widget;

namespace ALNERA.Android.Common
{
    class CommentAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClickComment;
        public List<CommentModel> CommentModelList = new List<CommentModel>();
        private int count;
        public int LastSelectedIndex;
        public override int ItemCount => CommentModelList.Count;
        /// <summary>
        /// Null when the list is empty; otherwise LastSelectedIndex must index an existing entry.
        /// </summary>
        public CommentModel SelectedItem
        {
            get
            {
                if (CommentModelList.Count <= 0)
                {
                    return null;
                }
                return CommentModelList[this.LastSelectedIndex];
            }
        }
        /// <summary>
        /// Stores the given list by reference, so edits a caller makes to it appear after a rebind.
        /// </summary>
        public CommentAdapter(List<CommentModel> CommentModels, int index)
        {
            CommentModelList = CommentModels;
            LastSelectedIndex = index;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.cell_notificatopn, parent, false);
            PickerViewHolder vh = new PickerViewHolder(itemView, OnMenuClick);
            return vh;
        }
        private void OnMenuClick(int position)
        {
            if (ItemClickComment != null)
                ItemClickComment(this, position);
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as PickerViewHolder;
            if (position == LastSelectedIndex)
            {
                vh.pickerRadioBtn.Checked = true;
                vh.ItemView.SetBackgroundColor(global::Android.Graphics.Color.LightBlue);
            }
            else
            {
                vh.pickerRadioBtn.Checked = false;
                vh.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Rgb(226, 241, 243));
            }

            vh.pickerTV.Text = CommentModelList[position].CommentName;
        }
    }
}
