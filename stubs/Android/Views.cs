// Stand-in for the Android framework (written from the app's calls): views, menus, windows, touch and input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.StandIn;
using Android.Widget;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Center = 17 }

    [Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400, TurnScreenOn = 0x200000 }

    public enum FocusSearchDirection { Up = 33 }

    [Flags]
    public enum SoftInput { AdjustPan = 0x20, StateAlwaysHidden = 3 }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public enum DragAction { Started = 1, Location = 2, Drop = 3, Ended = 4 }

    public class View : Java.Lang.Object
    {
        IOnLongClickListener longClickListener;
        IOnTouchListener touchListener;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; } = true;
        public bool Selected { get; set; }
        public object Tag { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup Parent { get; internal set; }
        public IBinder WindowToken { get { View v = this; while (v.Parent != null) v = v.Parent; return v as IBinder; } }

        /// <summary>Position inside the parent (lists lay their items out one below the other).</summary>
        internal float Y;

        public event EventHandler Click;
        public event EventHandler<DragEventArgs> Drag;

        public void SetOnLongClickListener(IOnLongClickListener listener) { longClickListener = listener; }
        public void SetOnTouchListener(IOnTouchListener listener) { touchListener = listener; }
        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
        /// <summary>
        /// SetPadding, BringToFront and RefreshDrawableState do nothing here, while Android changes
        /// the layout or redraws.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>
        /// GetX is always 0 here, where Android gives the view's left edge plus its translation.
        /// </summary>
        public float GetX() { return 0; }
        public float GetY() { return Y; }
        public void BringToFront() { }
        public void RefreshDrawableState() { }

        /// <summary>
        /// Focus moves even to a disabled or non-focusable view and the call always returns true,
        /// where Android returns false when the view cannot take focus.
        /// </summary>
        public bool RequestFocus()
        {
            var activity = Context as Android.App.Activity;
            if (activity != null)
                activity.CurrentFocus = this;
            return true;
        }

        public void ClearFocus()
        {
            var activity = Context as Android.App.Activity;
            if (activity != null && activity.CurrentFocus == this)
                activity.CurrentFocus = null;
        }

        public View FindViewById(int id)
        {
            return Tree().FirstOrDefault(v => v.Id == id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        /// <summary>
        /// The clip data, shadow and flags are ignored and true always comes back; only the view
        /// and local state reach the device.
        /// </summary>
        public bool StartDragAndDrop(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object localState, int flags)
        {
            Device.Of(Context).StartDrag(this, localState);
            return true;
        }

        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object localState, int flags)
        {
            return StartDragAndDrop(data, shadowBuilder, localState, flags);
        }

        /// <summary>The content the device screen prints for this view (text, state), or null.</summary>
        public virtual string Describe()
        {
            return null;
        }

        internal virtual IEnumerable<View> Children { get { return Enumerable.Empty<View>(); } }

        internal IEnumerable<View> Tree()
        {
            yield return this;
            foreach (var child in Children.ToList())
                foreach (var v in child.Tree())
                    yield return v;
        }

        internal virtual bool PerformClick()
        {
            if (!Enabled)
                return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal bool PerformLongClick()
        {
            return longClickListener != null && longClickListener.OnLongClick(this);
        }

        internal bool HasTouch { get { return touchListener != null; } }

        internal bool DispatchTouch(MotionEvent e)
        {
            return touchListener.OnTouch(this, e);
        }

        internal bool HasDrag { get { return Drag != null; } }

        internal bool DispatchDrag(DragEvent e)
        {
            var args = new DragEventArgs(true, e);
            Drag?.Invoke(this, args);
            return args.Handled;
        }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view) { }
        }

        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(bool handled, DragEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public DragEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        internal override IEnumerable<View> Children { get { lock (children) return children.ToList(); } }

        internal void AddView(View child)
        {
            child.Parent?.RemoveView(child);
            lock (children) children.Add(child);
            child.Parent = this;
        }

        internal void RemoveView(View child)
        {
            lock (children) children.Remove(child);
            child.Parent = null;
        }

        internal void RemoveAllViews()
        {
            foreach (var child in Children)
                RemoveView(child);
        }
    }

    internal class DecorView : FrameLayout, IBinder
    {
        public DecorView(Context context) : base(context) { Id = Android.Resource.Id.Content; }
    }

    public class Window : Java.Lang.Object
    {
        internal readonly ViewGroup Content;

        internal Window(Context context) { Content = new DecorView(context); }

        /// <summary>
        /// The flags are ignored here, so full screen and turn-screen-on have no effect.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { }
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, float x, float y, long time) { Action = action; this.x = x; this.y = y; EventTime = time; }

        readonly float x, y;
        public MotionEventActions Action { get; }
        internal readonly long EventTime;
        public float GetX() { return x; }
        public float GetY() { return y; }
    }

    public class DragEvent : Java.Lang.Object
    {
        internal DragEvent(DragAction action, float x, float y, Java.Lang.Object localState) { Action = action; this.x = x; this.y = y; LocalState = localState; }

        readonly float x, y;
        public DragAction Action { get; }
        public Java.Lang.Object LocalState { get; }
        public float GetX() { return x; }
        public float GetY() { return y; }
    }

    public class GestureDetector : Java.Lang.Object
    {
        readonly SimpleOnGestureListener listener;
        MotionEvent down;

        public GestureDetector(Context context, SimpleOnGestureListener listener) { this.listener = listener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                down = e;
                return listener.OnDown(e);
            }
            if (e.Action == MotionEventActions.Up && down != null)
            {
                // Every Up after a Down becomes a fling, with speed taken from the two events
                // alone, and a gap under 1 ms counts as 1 ms: 300 px to the right in 200 ms gives
                // velocityX 1500. Android measures speed with a velocity tracker and calls OnFling
                // only above a minimum fling speed.
                float seconds = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
                var start = down;
                down = null;
                return listener.OnFling(start, e, (e.GetX() - start.GetX()) / seconds, (e.GetY() - start.GetY()) / seconds);
            }
            return false;
        }

        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnDown(MotionEvent e) { return false; }
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetChecked(bool isChecked);
        IMenuItem SetIcon(Drawable icon);
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
        void Clear();
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal string Title;

        public MenuItem(int id, string title) { ItemId = id; Title = title; }

        public int ItemId { get; }
        internal bool IsChecked;
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
        /// <summary>
        /// The icon is ignored here.
        /// </summary>
        public IMenuItem SetIcon(Drawable icon) { return this; }
        public override string ToString() { return Title; }
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem Add(string title) { return Add(0, title); }

        internal MenuItem Add(int id, string title)
        {
            var item = new MenuItem(id, title);
            lock (Items) Items.Add(item);
            return item;
        }

        public void Clear() { lock (Items) Items.Clear(); }
        public IMenuItem FindItem(int id) { lock (Items) return Items.FirstOrDefault(i => i.ItemId == id); }
        public IMenuItem GetItem(int index) { lock (Items) return Items[index]; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        internal MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var package = Device.Of(context).Package;
            foreach (var item in XDocument.Load(package.ResourceFile("menu", package.Name("Menu", menuRes))).Descendants("item"))
                ((Menu)menu).Add(package.IdOf(LayoutInflater.Attr(item, "id")), LayoutInflater.Attr(item, "title"));
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var package = Device.Of(context).Package;
            var view = Build(XDocument.Load(package.ResourceFile("layout", package.Name("Layout", resource))).Root, package);
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        internal static string Attr(XElement element, string name)
        {
            var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            return attribute == null ? null : attribute.Value;
        }

        View Build(XElement element, AppPackage package)
        {
            var type = package.ViewType(element.Name.LocalName, element.HasElements);
            var view = (View)Activator.CreateInstance(type, context);
            var id = Attr(element, "id");
            if (id != null)
                view.Id = package.IdOf(id);
            var visibility = Attr(element, "visibility");
            if (visibility != null)
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (Attr(element, "enabled") == "false")
                view.Enabled = false;
            // Only colour literals and @drawable/ references set a background; any other value,
            // such as @color/, is ignored here, where Android resolves it.
            var background = Attr(element, "background");
            if (background != null && background.StartsWith("#"))
                view.Background = new ColorDrawable(Color.ParseColor(background));
            else if (background != null && background.StartsWith("@drawable/"))
                view.Background = package.Drawable(background.Substring(10));
            var textView = view as TextView;
            if (textView != null)
            {
                // Text and hints that name a resource, starting with @, are left unset here, where
                // Android fills in the resource's string.
                var text = Attr(element, "text");
                if (text != null && !text.StartsWith("@"))
                    textView.Text = text;
                var hint = Attr(element, "hint");
                if (hint != null && !hint.StartsWith("@"))
                    textView.Hint = hint;
                var compound = view as CompoundButton;
                if (compound != null && Attr(element, "checked") == "true")
                    compound.Checked = true;
            }
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child, package));
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Next = 5, Done = 6 }

    [Flags]
    public enum HideSoftInputFlags { NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// No keyboard exists here: both calls only report whether a window token or view was
        /// passed, while Android shows or hides the on-screen keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { return windowToken != null; }

        public bool ShowSoftInput(View view, ShowFlags flags) { return view != null; }
    }
}
