/*
 * Lists preference names in a RecyclerView and draws the row at selectedIndex in an inverted color
 * scheme. A row click passes from PreferenceViewHolder through OnClick to ItemClick with the
 * position. Nothing here updates selectedIndex, so the highlight moves only when the owner changes
 * it and rebinds.
 */
using System;
using System.Collections.Generic;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Graphics;
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    public class PreferenceAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public List<string> preferenceNames = new List<string>();
        /// <summary>
        /// The constructor replaces these initial values with its arguments, so a null list passed
        /// in makes ItemCount throw.
        /// </summary>
        public int selectedIndex = 0;

        public PreferenceAdapter(List<string> preferenceNames, int selectedIndex)
        {
            this.preferenceNames = preferenceNames;
            this.selectedIndex = selectedIndex;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PreferenceLabelLayout, parent, false);

            PreferenceViewHolder vh = new PreferenceViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            
            PreferenceViewHolder vh = holder as PreferenceViewHolder;
            // The parsed color is the background of the selected row and the text color of the
            // others. White and transparent fill the remaining roles.
            if (position == selectedIndex)
            {
                vh.ItemView.SetBackgroundColor(Color.ParseColor("#1F497D"));
                vh.preferenceLabel.SetTextColor(Color.White);

            }
            else
            {
                vh.ItemView.SetBackgroundColor(Color.Transparent);
                vh.preferenceLabel.SetTextColor(Color.ParseColor("#1F497D"));
            }

            vh.preferenceLabel.Text = preferenceNames[position];

        }

        public override int ItemCount
        {
            get { return preferenceNames.Count; }
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

    }
}
