using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    public class SummaryAdapter : RecyclerView.Adapter
    {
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
            this.summaryDetails = details as SummaryDetails;
            this.leagueDetails = details as LeagueDetails;
            this.activity = activity;
            this.offsetManager = offsetManager;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int layout = recyclerViewType == "Summary" ? Resource.Layout.summary_row : recyclerViewType == "Comments" ? Resource.Layout.comment_row : Resource.Layout.league_row;
            View itemView = LayoutInflater.From(parent.Context).Inflate(layout, parent, false);
            return new SummaryViewHolder(itemView);
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vHolder = holder as SummaryViewHolder;
            if (vHolder == null)
                return;
            if (position % 2 == 0)
                vHolder.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Rgb(226, 241, 243));
            else
                vHolder.ItemView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            if (recyclerViewType == "Summary")
            {
                SummaryMeasureModel row = summaryDetails.summaryMeasure[position];
                vHolder.nameTv.Text = row.name ?? string.Empty;
                vHolder.columnsRecyclerView.SetLayoutManager(new LinearLayoutManager(activity, LinearLayoutManager.Horizontal, false));
                vHolder.columnsRecyclerView.SetAdapter(new SummaryHorizotalAdapter(row.SummaryRows, 0));
                ((LinearLayoutManager)vHolder.columnsRecyclerView.GetLayoutManager()).ScrollToPositionWithOffset(offsetManager.postion, 0);
            }
            else if (recyclerViewType == "Comments")
            {
                SummaryDiaryModel row = summaryDetails.summarydiary[position];
                vHolder.fromTv.Text = row.fromdate ?? string.Empty;
                vHolder.toTv.Text = row.todate ?? string.Empty;
                vHolder.commentTv.Text = row.commentname ?? string.Empty;
            }
            else if (recyclerViewType == "League")
            {
                LeagueMeasureModel row = leagueDetails.leagueMeasure[position];
                vHolder.rankTv.Text = (position + 1).ToString();
                vHolder.storeTv.Text = row.STORE ?? string.Empty;
                vHolder.conversionTv.Text = row.CNRATE ?? string.Empty;
                vHolder.trafficTv.Text = row.TRAFFIC ?? string.Empty;
                vHolder.atvTv.Text = row.ATV ?? string.Empty;
            }
        }
        public override int ItemCount => count;
    }

    public class SummaryViewHolder : RecyclerView.ViewHolder
    {
        public TextView nameTv, fromTv, toTv, commentTv, rankTv, storeTv, conversionTv, trafficTv, atvTv;
        public RecyclerView columnsRecyclerView;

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
