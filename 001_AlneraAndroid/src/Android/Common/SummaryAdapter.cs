/*
 * Binds the rows of one of three lists to a RecyclerView: per-period summary measures, diary
 * comments or a store league table, chosen by the recyclerViewType string. OnCreateViewHolder
 * inflates the row layout for that type. OnBindViewHolder fills the matching SummaryViewHolder
 * views from SummaryDetails or LeagueDetails and stripes the row backgrounds. The item count comes
 * from the caller, and each position indexes the type's list directly, so the count must not
 * exceed that list's length. Summary rows nest a horizontal adapter scrolled to the offset
 * manager's position.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    public class SummaryAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// "Summary" and "Comments" select their own layouts; any other value inflates league_row,
        /// but binding fills it only for exactly "League" (case-sensitive).
        /// </summary>
        string recyclerViewType;
        SummaryDetails summaryDetails;
        LeagueDetails leagueDetails;
        private int count;
        private Context activity;
        private RecyclerviewOffSet offsetManager;
        public SummaryAdapter(string recyclerViewType, int count, ServiceDetails details, Context activity, RecyclerviewOffSet offsetManager, string resourceLabel)
        {
            this.recyclerViewType = recyclerViewType;
            this.count = count;
            // Only the field matching the runtime type of details is set and the other stays null,
            // so Summary and Comments need SummaryDetails and League needs LeagueDetails.
            this.summaryDetails = details as SummaryDetails;
            this.leagueDetails = details as LeagueDetails;
            this.activity = activity;
            this.offsetManager = offsetManager;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every position has the same view type, so the layout depends on recyclerViewType
            // alone.
            int layout = recyclerViewType == "Summary" ? Resource.Layout.summary_row : recyclerViewType == "Comments" ? Resource.Layout.comment_row : Resource.Layout.league_row;
            View itemView = LayoutInflater.From(parent.Context).Inflate(layout, parent, false);
            return new SummaryViewHolder(itemView);
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vHolder = holder as SummaryViewHolder;
            if (vHolder == null)
            {
                return;
            }
            // Rows 0, 2, 4… get the light tint and odd rows are reset to Transparent; the reset
            // matters because a recycled view would otherwise keep an old tint.
            if (position % 2 == 0)
            {
                vHolder.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Rgb(226, 241, 243));
            }
            else
            {
                vHolder.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
            if (recyclerViewType == "Summary")
            {
                SummaryMeasureModel row = summaryDetails.summaryMeasure[position];
                // Null model fields are shown as empty text.
                vHolder.nameTv.Text = row.name == null ? string.Empty : row.name;
                // A new layout manager and horizontal adapter are made on every bind, so a
                // recycled row shows this row's columns; the scroll then puts it at the column
                // index stored in offsetManager.postion.
                vHolder.columnsRecyclerView.SetLayoutManager(new LinearLayoutManager(activity, LinearLayoutManager.Horizontal, false));
                vHolder.columnsRecyclerView.SetAdapter(new SummaryHorizotalAdapter(row.SummaryRows, 0));
                ((LinearLayoutManager)vHolder.columnsRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(offsetManager.postion, 0);
            }
            else if (recyclerViewType == "Comments")
            {
                SummaryDiaryModel row = summaryDetails.summarydiary[position];
                vHolder.fromTv.Text = row.fromdate == null ? string.Empty : row.fromdate;
                vHolder.toTv.Text = row.todate == null ? string.Empty : row.todate;
                vHolder.commentTv.Text = row.commentname == null ? string.Empty : row.commentname;
            }
            else if (recyclerViewType == "League")
            {
                LeagueMeasureModel row = leagueDetails.leagueMeasure[position];
                // The rank comes from the position, not the row, so the list must already be in
                // rank order; position 0 shows "1".
                vHolder.rankTv.Text = (position + 1).ToString();
                vHolder.storeTv.Text = row.STORE == null ? string.Empty : row.STORE;
                vHolder.conversionTv.Text = row.CNRATE == null ? string.Empty : row.CNRATE;
                vHolder.trafficTv.Text = row.TRAFFIC == null ? string.Empty : row.TRAFFIC;
                vHolder.atvTv.Text = row.ATV == null ? string.Empty : row.ATV;
            }
        }
        public override int ItemCount => count;
    }

    /// <summary>
    /// Looks up all ten views in whichever layout was inflated; the views a layout lacks come back
    /// null, and binding touches only those of its own type.
    /// </summary>
    public class SummaryViewHolder : RecyclerView.ViewHolder
    {
        public TextView nameTv { get; private set; }
        public RecyclerView columnsRecyclerView { get; private set; }
        public TextView fromTv { get; private set; }
        public TextView toTv { get; private set; }
        public TextView commentTv { get; private set; }
        public TextView rankTv { get; private set; }
        public TextView storeTv { get; private set; }
        public TextView conversionTv { get; private set; }
        public TextView trafficTv { get; private set; }
        public TextView atvTv { get; private set; }

        // Get references to the views of the row layout (each row layout holds only its own)
        public SummaryViewHolder(View itemView) : base(itemView)
        {
            nameTv = itemView.FindViewById<TextView>(Resource.Id.summaryRowName);
            columnsRecyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.summaryRowColumns);
            fromTv = itemView.FindViewById<TextView>(Resource.Id.commentRowFrom);
            toTv = itemView.FindViewById<TextView>(Resource.Id.commentRowTo);
            commentTv = itemView.FindViewById<TextView>(Resource.Id.commentRowComment);
            rankTv = itemView.FindViewById<TextView>(Resource.Id.leagueRowRank);
            storeTv = itemView.FindViewById<TextView>(Resource.Id.leagueRowStore);
            conversionTv = itemView.FindViewById<TextView>(Resource.Id.leagueRowConversion);
            trafficTv = itemView.FindViewById<TextView>(Resource.Id.leagueRowTraffic);
            atvTv = itemView.FindViewById<TextView>(Resource.Id.leagueRowAtv);
        }
    }
}
