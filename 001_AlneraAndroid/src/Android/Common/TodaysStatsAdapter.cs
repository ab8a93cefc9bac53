/*
 * Fills the rows of the today's-stats table from TodaysStatsDetails.nearTimeMeasure, showing a
 * time and a traffic value per row with alternating row backgrounds. Only the recyclerViewType
 * "TodaysStats" is handled. For that type, OnCreateViewHolder inflates cell_activitylogexecution
 * into CellTopTodaysStatsViewHolder and OnBindViewHolder fills it. For any other type no holder is
 * created and nothing is bound. The row count comes from the count argument, not from the length
 * of the measure list.
 */
using Android.App;
using ALNERA.Services;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using SkiaSharp;
using Android.Graphics;
using Microcharts;

namespace ALNERA.Android.Common
{
    public class TodaysStatsAdapter : RecyclerView.Adapter
    {

        string recyclerViewType;
        ALNERA.Services.TodaysStatsDetails TodaysStatsDetails = new ALNERA.Services.TodaysStatsDetails();
        private int count;
        private Context activity;
        public TodaysStatsAdapter(string recyclerViewType, int count, TodaysStatsDetails TodaysStatsDetails, Context activity, RecyclerviewOffSet offsetManager)
        {
            this.recyclerViewType = recyclerViewType;
            this.count = count;
            this.TodaysStatsDetails = TodaysStatsDetails;
            this.activity = activity;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if(recyclerViewType == "TodaysStats")
            {
                View itemView = LayoutInflater.From(parent.Context).
                             Inflate(Resource.Layout.cell_activitylogexecution, parent, false);

                CellTopTodaysStatsViewHolder cellViewHolder = new CellTopTodaysStatsViewHolder(itemView, null);
                return cellViewHolder;
            }
            else
            {
                return null;
            }
         

        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(recyclerViewType == "TodaysStats")
            {
                var vHolder = holder as CellTopTodaysStatsViewHolder;
                if (vHolder != null)
                {
                    // count must not exceed the number of entries in nearTimeMeasure, otherwise
                    // this lookup fails for the last rows.
                    ALNERA.Services.TodaysStatsMeasureModel cellValues = TodaysStatsDetails.nearTimeMeasure[position];
                    if (cellValues != null)
                    {
                        if (vHolder.ItemView != null)
                        {
                            // Even positions get the fixed tint and odd ones stay transparent, so
                            // rows 0, 2 and 4 are shaded while 1 and 3 are clear.
                            if (position % 2 == 0)
                            {
                                vHolder.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Rgb(226, 241, 243));
                            }
                            else
                            {
                                vHolder.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                            }
                        }
                        // Null time or traffic values are shown as empty text, so a recycled
                        // holder never keeps the previous row's text.
                        vHolder.timeValueTv.Text = cellValues.time == null ? string.Empty : cellValues.time;
                        vHolder.trafficValueTv.Text = cellValues.traffic == null ? string.Empty : cellValues.traffic;
                    }
                }
                
            }
        }
        public override int ItemCount => count;
    }

}
