// Stand-in for the Android support libraries (written from the app's calls): RecyclerView, toolbar, drawer, navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>A list that binds every item of its adapter; items are laid out one below the other.</summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int ScrollStateIdle = 0;
        internal const int ItemHeight = 100;

        Adapter adapter;
        LayoutManager layoutManager;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();
        bool layoutPending;

        public RecyclerView(Context context) : base(context) { }

        public bool HorizontalScrollBarEnabled { get; set; }

        public Adapter GetAdapter() { return adapter; }

        public void SetAdapter(Adapter newAdapter)
        {
            if (adapter != null)
                adapter.Views.Remove(this);
            adapter = newAdapter;
            lock (Holders) Holders.Clear();
            RemoveAllViews();
            if (adapter != null)
                adapter.Views.Add(this);
            RequestLayout();
        }

        public LayoutManager GetLayoutManager() { return layoutManager; }

        public void SetLayoutManager(LayoutManager layout) { layoutManager = layout; }

        /// <summary>
        /// Listeners are dropped here, so OnScrolled and OnScrollStateChanged never run; Android's
        /// RecyclerView keeps them and calls them as the list scrolls.
        /// </summary>
        public void AddOnScrollListener(OnScrollListener listener) { }
        public void ClearOnScrollListeners() { }

        public void ScrollToPosition(int position) { layoutManager?.ScrollToPosition(position); }

        public void SmoothScrollToPosition(int position) { ScrollToPosition(position); }

        /// <summary>
        /// Always 0 in this stub; Android computes it from the current horizontal scroll.
        /// </summary>
        public int ComputeHorizontalScrollOffset() { return 0; }

        public int GetChildAdapterPosition(View child)
        {
            lock (Holders) return Holders.FindIndex(h => h.ItemView == child);
        }

        public View FindChildViewUnder(float x, float y)
        {
            int index = (int)(y / ItemHeight);
            lock (Holders) return y >= 0 && index < Holders.Count ? Holders[index].ItemView : null;
        }

        internal void RequestLayout()
        {
            if (layoutPending)
                return;
            layoutPending = true;
            Device.Of(Context).Post(Layout, 0);
        }

        /// <summary>Creates a holder for each item the adapter has and binds it.</summary>
        void Layout()
        {
            layoutPending = false;
            var list = new List<ViewHolder>();
            // Binds every adapter item at each layout, while Android's RecyclerView binds only the
            // items it lays out on screen.
            for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                ViewHolder holder;
                lock (Holders) holder = i < Holders.Count ? Holders[i] : adapter.OnCreateViewHolder(this, 0);
                holder.Position = i;
                list.Add(holder);
                adapter.OnBindViewHolder(holder, i);
            }
            Place(list);
        }

        void Place(List<ViewHolder> list)
        {
            lock (Holders)
            {
                Holders.Clear();
                Holders.AddRange(list);
            }
            RemoveAllViews();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Position = i;
                list[i].ItemView.Y = i * ItemHeight;
                AddView(list[i].ItemView);
            }
        }

        internal void ItemMoved(int fromPosition, int toPosition)
        {
            if (layoutPending)
                return;
            List<ViewHolder> list;
            lock (Holders) list = Holders.ToList();
            var holder = list[fromPosition];
            list.RemoveAt(fromPosition);
            list.Insert(toPosition, holder);
            Place(list);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged()
            {
                foreach (var view in Views.ToList())
                    view.RequestLayout();
            }

            public void NotifyItemMoved(int fromPosition, int toPosition)
            {
                foreach (var view in Views.ToList())
                    view.ItemMoved(fromPosition, toPosition);
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int Position = NoPosition;

            protected ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }
            public int LayoutPosition { get { return Position; } }
            public int AdapterPosition { get { return Position; } }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal int First;

            public void ScrollToPosition(int position) { First = Math.Max(0, position); }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;

        public LinearLayoutManager(Context context) { }

        /// <summary>
        /// Orientation and reverseLayout are ignored: the RecyclerView here always stacks items top
        /// to bottom, where Android would lay them out horizontally or in reverse.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }

        public int FindFirstCompletelyVisibleItemPosition() { return First; }

        /// <summary>
        /// Always int.MaxValue in this stub; Android returns the last visible adapter position, or
        /// NoPosition when nothing is shown.
        /// </summary>
        public int FindLastVisibleItemPosition() { return int.MaxValue; }

        public void ScrollToPositionWithOffset(int position, int offset) { ScrollToPosition(position); }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
    }
}

namespace Android.Support.V7.App
{
    using Android.App;
    using Android.Support.V7.Widget;

    public class ActionBar : Java.Lang.Object
    {
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar) { SupportActionBar = new ActionBar(); }
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Builds the URI from the authority and the file name alone; Android's FileProvider
            // inserts the path name configured for the file's folder and keeps the file's relative
            // path.
            return Android.Net.Uri.Parse("content://" + authority + "/" + System.IO.Path.GetFileName(file.AbsolutePath));
        }
    }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }

        internal bool Open;

        public void OpenDrawer(int gravity) { Open = true; }

        public void CloseDrawers() { Open = false; }
    }
}

namespace Android.Support.Design.Widget
{
    public class NavigationView : FrameLayout
    {
        internal readonly Menu NavMenu = new Menu();

        public NavigationView(Context context) : base(context) { }

        public IMenu Menu { get { return NavMenu; } }
        public ColorStateList ItemIconTintList { get; set; }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public override string Describe()
        {
            lock (NavMenu.Items)
                return string.Join(" | ", NavMenu.Items.Select(i => i.Title + (i.IsChecked ? " (checked)" : "")));
        }

        internal void Select(IMenuItem item)
        {
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item));
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(IMenuItem menuItem) { MenuItem = menuItem; }
            public IMenuItem MenuItem { get; }
        }
    }
}

// Namespaces the app imports without calling anything in them.
namespace Android.Support.V4.App { internal static class Imported { } }
namespace Android.Support.V7.Widget.Helper { internal static class Imported { } }
namespace Android.Webkit { internal static class Imported { } }
namespace Android.Media { internal static class Imported { } }
namespace Android.Net.Wifi { internal static class Imported { } }
