/*
 * Lists store hierarchy levels as two-line rows, with the level's label on top and the chosen
 * store, or a not-selected text, below. The row count comes from the constructor's count, and both
 * lookups use the row position, so row N shows the Nth distinct level and the dictionary entry
 * stored under N as a string. Clicks go through StoreViewHolder to ItemClick.
 */
using System;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    public class StoreSelectionAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public Dictionary<string, StoreModel> selectedDictonary = new Dictionary<string, StoreModel>();
        public List<StoreModel> allStoreModels = new List<StoreModel>();
        int count = 0;
        IUIService service;

        public StoreSelectionAdapter(int count, Dictionary<string, StoreModel> dictionary, List<StoreModel> allStoreModels)
        {
            service = new UIService();
            this.count = count;
            selectedDictonary = dictionary;
            this.allStoreModels = allStoreModels;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.StoreSelectionRow, parent, false);

            StoreViewHolder vh = new StoreViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            StoreViewHolder vh = holder as StoreViewHolder;
            // The selection dictionary is keyed by the position as a string, so row 2 reads key
            // "2". A key that is present with a null value shows an empty label.
            var newPosition = position.ToString();
            string bottomLabel = service.GetResourceValue(ALNERAService.EnumResourceLabels.NOT_SELECTED.ToString());
            if (selectedDictonary.ContainsKey(newPosition))
            {
                bottomLabel = selectedDictonary[newPosition] != null ? selectedDictonary[newPosition].hierarchyName : "";
            }
            vh.bottomLabel.Text = bottomLabel;

            string topLabel = "Header";
            // For levelIDs 5, 5, 7 the distinct levels are 5 and 7, so row 1 takes the labelText
            // of the first store at level 7. A count above the number of distinct levels makes
            // this index throw.
            List<int> storeLevels = (allStoreModels.Select(row => row.levelID).Distinct()).ToList();
            StoreModel stmodel = allStoreModels.Where(row => row.levelID == storeLevels[position]).FirstOrDefault();
            if(stmodel != null)
            {
                topLabel = stmodel.labelText;
            }
            vh.topLabel.Text = topLabel;
        }

        public override int ItemCount
        {
            get { return count; }
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }
    }
}
