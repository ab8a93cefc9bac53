/*
 * Feeds a horizontal strip of text cells, one per string in cellTexts, using
 * SummaryHorizotalViewHolder rows inflated from cell_summary_horizontal_recyclerview. Each holder
 * calls OnClick with its position, which is re-raised to ItemClick subscribers; with none attached
 * a tap does nothing.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.App;
using ALNERA.Services;
using Android.Content;
using Android.Views;

namespace ALNERA.Android.Common
{
  public class SummaryHorizotalAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private bool _isHeader = false;
        public List<string> cellTexts = new List<string>();
        public int selectedIndex;
        public override int ItemCount => cellTexts.Count;

        /// <summary>
        /// isHeader defaults to false for ordinary cells, and the list is kept by reference, so
        /// later changes show after a rebind.
        /// </summary>
        public SummaryHorizotalAdapter(List<string> cellTexts, int selectedIndex, bool isHeader = false)
        {
            _isHeader = isHeader;
            this.cellTexts = cellTexts;
            this.selectedIndex = selectedIndex;
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                             Inflate(Resource.Layout.cell_summary_horizontal_recyclerview, parent, false);
            SummaryHorizotalViewHolder vholder = new SummaryHorizotalViewHolder(itemView, OnClick);
            return vholder;
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vHolder = holder as SummaryHorizotalViewHolder;
            // Only header mode paints the label white; otherwise the colour is never set, so
            // labels keep the layout's own text colour.
            if (_isHeader)
            {
                vHolder.cellLabel.SetTextColor(global::Android.Graphics.Color.White);
            }
            vHolder.cellLabel.Text = cellTexts[position];
        }
    }
}
