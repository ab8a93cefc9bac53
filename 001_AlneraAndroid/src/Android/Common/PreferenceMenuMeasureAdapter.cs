/*
 * Lists menu models as label-only rows that can be long-pressed to start a drag, hiding the
 * checkbox the shared row layout contains. The row count comes from maximumLimit rather than from
 * the list, so the caller decides how many leading models appear. Row clicks reach ItemClickMenu
 * through PreferenceMenuViewHolder with the row position.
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
using Android.Content;

namespace ALNERA.Android.Common
{
    public class PreferenceMenuMeasureAdapter : RecyclerView.Adapter, View.IOnLongClickListener
    {
        public event EventHandler<int> ItemClickMenu;
        public List<MenuModel> allMenuModels = new List<MenuModel>();
        IUIService service;
        int count = 0;
        /// <summary>
        /// This is the number of rows shown. It stays 0, showing no rows, until set. It must not
        /// exceed allMenuModels.Count, or binding the extra rows indexes past the list and throws.
        /// </summary>
        public int maximumLimit;

        public PreferenceMenuMeasureAdapter(List<MenuModel> menuModels)
        {
            service = new UIService();
            this.allMenuModels = menuModels;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PreferenceLayout, parent, false);
            itemView.SetOnLongClickListener(this);
            PreferenceMenuViewHolder vh = new PreferenceMenuViewHolder(itemView, OnMenuClick);


            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            PreferenceMenuViewHolder vh = holder as PreferenceMenuViewHolder;

            vh.menuLabel.Text = allMenuModels[position].MenuValue;
            vh.menuChkbx.Visibility = ViewStates.Gone;
        }

        public override int ItemCount
        {
            get { return (maximumLimit); }
        }



        void OnMenuClick(int position)
        {
            if (ItemClickMenu != null)
                ItemClickMenu(this, position);
        }

        /// <summary>
        /// Starts a drag with empty clip data and the row view as local state, using
        /// StartDragAndDrop on API 24 and above. It then hides the row and consumes the long press.
        /// </summary>
        public bool OnLongClick(View view)
        {
            ClipData data = ClipData.NewPlainText("", "");
            View.DragShadowBuilder shadowBuilder = new View.DragShadowBuilder(view);
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                view.StartDragAndDrop(data, shadowBuilder, view, 0);
            }
            else
            {
                view.StartDrag(data, shadowBuilder, view, 0);
            }

            view.Visibility = ViewStates.Invisible;
            return true;
        }
    }
}
