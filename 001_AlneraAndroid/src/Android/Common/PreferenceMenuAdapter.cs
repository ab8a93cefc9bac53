/*
 * Lists menu models as rows with a checkbox and a label, so the user can switch each menu on or
 * off or long-press a row to drag it. Checkbox clicks write straight into the matching MenuModel
 * in the list passed to the constructor, so the caller sees the changes in its own list. Row
 * clicks go through PreferenceMenuViewHolder to ItemClickMenu.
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
using System.Linq;
using Android.Content;

namespace ALNERA.Android.Common
{
    public class PreferenceMenuAdapter : RecyclerView.Adapter, View.IOnLongClickListener
    {
        public event EventHandler<int> ItemClickMenu;
        public List<MenuModel> allMenuModels = new List<MenuModel>();
        IUIService service;

        public PreferenceMenuAdapter(List<MenuModel> menuModels)
        {
            service = new UIService();
            this.allMenuModels = menuModels;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PreferenceLayout, parent, false);
            itemView.SetOnLongClickListener(this);
            PreferenceMenuViewHolder vh = new PreferenceMenuViewHolder(itemView, OnMenuClick);
            // This handler is attached once per holder. Because holders are recycled, it finds the
            // model by the MenuID stored in the checkbox Tag during binding, not by position.
            vh.menuChkbx.Click += (sender, e) => {
                var chkbx = sender as CheckBox;

                int menuid = Convert.ToInt32(chkbx.Tag);
                var menuModel = allMenuModels.Where(t => t.MenuID == menuid).FirstOrDefault();
                if (menuModel != null)
                {
                    menuModel.IsEnabled = chkbx.Checked;
                }
            };
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            PreferenceMenuViewHolder vh = holder as PreferenceMenuViewHolder;
            string menuName = allMenuModels[position].MenuName != null ? allMenuModels[position].MenuName : "PREFERENCES";
            // A null MenuName counts as PREFERENCES. Rows for PREFERENCES and YESTERDAYSSTATS get
            // a disabled checkbox, so the user cannot toggle them.
            if (menuName.Equals("PREFERENCES") || menuName.Equals("YESTERDAYSSTATS"))
            {
                vh.menuChkbx.Enabled = false;
            }
            else
            {
                vh.menuChkbx.Enabled = true;
            }
            vh.menuChkbx.Checked = allMenuModels[position].IsEnabled;
            vh.menuLabel.Text = allMenuModels[position].MenuValue;
            vh.menuChkbx.Tag = allMenuModels[position].MenuID;
        }

        public override int ItemCount
        {
            get { return allMenuModels.Count; }
        }


        void OnMenuClick(int position)
        {
            if (ItemClickMenu != null)
                ItemClickMenu(this, position);
        }

        public bool OnLongClick(View view)
        {
            ClipData data = ClipData.NewPlainText("", "");
            View.DragShadowBuilder shadowBuilder = new View.DragShadowBuilder(view);
            // The view itself is passed as local state so the drop handler can tell which row is
            // moving. API 24 and above use StartDragAndDrop; older versions use StartDrag.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                view.StartDragAndDrop(data, shadowBuilder, view, 0);
            }
            else
            {
                view.StartDrag(data, shadowBuilder, view, 0);
            }
            Console.WriteLine("print view position:------------>" + view.GetX().ToString(), view.GetY().ToString());
            // Hides the original row while its shadow is dragged. Returning true consumes the long
            // press.
            view.Visibility = ViewStates.Invisible;
            return true;
        }
    }
}
