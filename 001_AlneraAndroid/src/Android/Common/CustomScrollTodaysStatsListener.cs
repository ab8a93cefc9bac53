/*
 * Scroll listener that fetches the shared RecyclerviewOffSet instance but overrides no callback,
 * so base scroll handling applies.
 */
using Android.Support.V7.Widget;

namespace ALNERA.Android.Common
{
    public class CustomScrollTodaysStatsListener:RecyclerView.OnScrollListener
    {
        private RecyclerviewOffSet offsetManager;
        public CustomScrollTodaysStatsListener():base()
        {
            this.offsetManager = RecyclerviewOffSet.Instance;
        }
    }
}
