/*
 * Keeps several RecyclerViews in step through the shared RecyclerviewOffSet singleton. When the
 * observed list stops scrolling, its first completely visible position and its horizontal offset
 * are stored there. The registered recyclerView's adapter is then told to rebind, and
 * headerRecyclerView is scrolled so that position sits at its start edge.
 */
using System;
using Android.Support.V7.Widget;


namespace ALNERA.Android.Common
{
    public class CustomScrollListener : RecyclerView.OnScrollListener
    {
        private RecyclerviewOffSet offsetManager;
        public CustomScrollListener() : base()
        {
            this.offsetManager = RecyclerviewOffSet.Instance;
        }
        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
            if (newState == RecyclerView.ScrollStateIdle)
            {
                // This list and headerRecyclerView must both use a LinearLayoutManager, or the
                // casts throw.
                var layoutManager = (LinearLayoutManager)recyclerView.GetLayoutManager();
                var firstVisiblePostion = layoutManager.FindFirstCompletelyVisibleItemPosition();
                var mScrollX = recyclerView.ComputeHorizontalScrollOffset();
                offsetManager.postion = firstVisiblePostion;
                offsetManager.horizontalOffset = mScrollX;
                if (offsetManager.recyclerView != null)
                    offsetManager.recyclerView.GetAdapter().NotifyDataSetChanged();


                if (offsetManager.headerRecyclerView != null)
                {
                    LinearLayoutManager manager = (LinearLayoutManager)offsetManager.headerRecyclerView.GetLayoutManager();
                    manager.ScrollToPositionWithOffset(offsetManager.postion, 0);
                }


            }
        }
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            // Writes every scroll delta to the console and leaves the shared offsets alone.
            System.Console.WriteLine("Scroll x" + dx + "scroll y" + dy);
        }

    }
}
