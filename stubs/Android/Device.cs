// Stand-in for the Android framework (written from the app's calls): the device that runs the app and its console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics.Metrics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.StandIn
{
    /// <summary>
    /// A device running one app: its UI thread, activity stack, dialogs, data folder and network switch.
    /// Commands (as the console reads them) drive it; Screen() prints what it shows.
    /// </summary>
    public class Device
    {
        [ThreadStatic]
        static Device uiDevice;
        static Device latest;
        static int working;
        // Work a UI thread starts (threads, tasks, continuations, thread-pool items) carries this mark with its execution context;
        // working counts the other threads that hold it: they gain it when they start running the app's work and lose it when that work ends.
        static readonly AsyncLocal<bool> appWork = new AsyncLocal<bool>(e =>
        {
            if (uiDevice == null)
                Interlocked.Add(ref working, e.CurrentValue ? 1 : -1);
        });

        readonly Type launcher;
        readonly List<Activity> stack = new List<Activity>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> notes = new List<string>();
        readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
        readonly object gate = new object();
        readonly List<Tuple<long, long, Action>> queue = new List<Tuple<long, long, Action>>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        Thread thread;
        long sequence;
        bool running, stopped;
        View dragView;
        Java.Lang.Object dragState;

        internal readonly AppPackage Package;
        internal Application ApplicationContext;

        /// <summary>Creates a device for the app whose launcher activity is given, keeping its data in dataDir.</summary>
        public Device(Type launcherActivity, string dataDir)
        {
            launcher = launcherActivity;
            Package = new AppPackage(launcherActivity.Assembly);
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
        }

        public string DataDir { get; }

        /// <summary>The network switch: off, the app finds no active network.</summary>
        public bool NetworkOn { get; set; } = true;

        internal static Device Current { get { return uiDevice ?? latest; } }

        internal static Device Of(Context context) { return context != null && context.Device != null ? context.Device : Current; }

        Activity Top { get { lock (stack) return stack.LastOrDefault(); } }

        /// <summary>Starts the UI thread and launches the launcher activity; returns once the app is idle.</summary>
        public void Start()
        {
            latest = this;
            Quiet.Start();
            ApplicationContext = new Application { Device = this };
            thread = new Thread(Loop) { IsBackground = true, Name = "device UI" };
            thread.Start();
            StartActivity(new Intent(ApplicationContext, launcher) { Action = "android.intent.action.MAIN" }.AddFlags(ActivityFlags.NewTask));
            WaitIdle();
        }

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                Monitor.PulseAll(gate);
            }
            if (latest == this)
                latest = null;
        }

        #region UI thread
        void Loop()
        {
            uiDevice = this;
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            appWork.Value = true;
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (true)
                    {
                        if (stopped)
                            return;
                        long now = clock.ElapsedMilliseconds;
                        var due = queue.Where(w => w.Item1 <= now).OrderBy(w => w.Item1).ThenBy(w => w.Item2).FirstOrDefault();
                        if (due != null)
                        {
                            queue.Remove(due);
                            next = due.Item3;
                            running = true;
                            break;
                        }
                        Monitor.Wait(gate, queue.Count == 0 ? 1000 : (int)Math.Max(1, queue.Min(w => w.Item1) - now));
                    }
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    // An exception thrown by queued work is only noted on the screen and printed
                    // to standard error, and the loop then takes the next item. On Android, an
                    // uncaught exception on the main thread ends the app's process.
                    Crash(e);
                }
                lock (gate)
                    running = false;
            }
        }

        internal void Post(Action action, long delayMillis)
        {
            lock (gate)
            {
                queue.Add(Tuple.Create(clock.ElapsedMilliseconds + delayMillis, sequence++, action));
                Monitor.PulseAll(gate);
            }
        }

        internal void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == thread)
                action();
            else
                Post(action, 0);
        }

        T Invoke<T>(Func<T> func)
        {
            var result = default(T);
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }
            return result;
        }

        void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Note("crash " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        bool Busy()
        {
            lock (gate)
            {
                long now = clock.ElapsedMilliseconds;
                if (running || queue.Any(w => w.Item1 <= now))
                    return true;
            }
            lock (dialogs)
                if (dialogs.Any(d => d is ProgressDialog && !(d.Owner is Activity && ((Activity)d.Owner).Destroyed)))
                    return true;
            return Volatile.Read(ref working) > 0 || Quiet.Busy;
        }

        /// <summary>
        /// Waits until the app is idle for a quiet moment, as a person watching the screen would: UI queue empty, no progress dialog,
        /// no pending thread-pool item, request or delay, and none of the threads or tasks the app started still at work (each counts until it ends, its waits included).
        /// </summary>
        public void WaitIdle()
        {
            var watch = Stopwatch.StartNew();
            long quietSince = 0;
            while (watch.ElapsedMilliseconds < 20000)
            {
                Thread.Sleep(10);
                if (Busy())
                    quietSince = watch.ElapsedMilliseconds;
                else if (watch.ElapsedMilliseconds - quietSince >= 150)
                    return;
            }
        }

        class UiContext : SynchronizationContext
        {
            readonly Device device;

            public UiContext(Device device) { this.device = device; }

            public override void Post(SendOrPostCallback d, object state) { device.Post(() => d(state), 0); }
        }
        #endregion

        #region What the framework asks of the device
        internal void Note(string line)
        {
            lock (notes)
                notes.Add(line);
        }

        internal void StartActivity(Intent intent)
        {
            // An intent with no component is only noted on the screen and nothing starts. Android
            // resolves such an intent against the installed apps and throws
            // ActivityNotFoundException when none matches.
            if (intent.Component == null)
                Note("intent " + intent);
            else
                Post(() => Launch(intent), 0);
        }

        void Launch(Intent intent)
        {
            var removed = new List<Activity>();
            lock (stack)
            {
                // Only the ClearTask-with-NewTask and ClearTop flags change the stack here, and
                // every launch creates a new instance. The launch modes declared for an activity
                // (singleTop, singleTask, singleInstance) and the SingleTop flag are ignored,
                // unlike Android, which reuses an existing instance under them.
                if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask))
                    removed.AddRange(stack);
                else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
                {
                    int index = stack.FindLastIndex(a => a.GetType() == intent.Component);
                    if (index >= 0)
                        removed.AddRange(stack.Skip(index));
                }
            }
            var top = Top;
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Device = this;
            activity.Intent = intent;
            if (top != null && top.Resumed)
                top.PerformPause();
            lock (stack)
            {
                stack.RemoveAll(removed.Contains);
                stack.Add(activity);
            }
            foreach (var old in removed)
                Destroy(old);
            activity.PerformCreate();
            if (!activity.IsFinishing)
                activity.PerformResume();
        }

        void Destroy(Activity activity)
        {
            if (activity.Resumed)
                activity.PerformPause();
            lock (dialogs)
                dialogs.RemoveAll(d => d.Owner == activity);
            activity.PerformDestroy();
        }

        internal void Finish(Activity activity)
        {
            Post(() =>
            {
                bool wasTop = activity == Top;
                lock (stack)
                    if (!stack.Remove(activity))
                        return;
                Destroy(activity);
                var top = Top;
                if (wasTop && top != null && !top.Resumed)
                    top.PerformResume();
            }, 0);
        }

        internal void FinishAll()
        {
            lock (stack)
                foreach (var activity in stack.ToList())
                    activity.Finish();
        }

        internal void ShowDialog(Dialog dialog)
        {
            lock (dialogs)
                if (!dialogs.Contains(dialog))
                    dialogs.Add(dialog);
        }

        internal void DismissDialog(Dialog dialog)
        {
            lock (dialogs)
                dialogs.Remove(dialog);
        }

        internal ISharedPreferences Preferences(string name)
        {
            lock (preferences)
            {
                SharedPreferences prefs;
                if (!preferences.TryGetValue(name, out prefs))
                    preferences[name] = prefs = new SharedPreferences(Path.Combine(DataDir, "shared_prefs", name + ".xml"));
                return prefs;
            }
        }

        internal void StartDrag(View view, Java.Lang.Object localState)
        {
            dragView = view;
            dragState = localState;
        }
        #endregion

        #region Commands
        /// <summary>Runs one console command, waits until the app is idle and returns the screen.</summary>
        public string Run(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int needed;
            if (words.Length == 0)
                return Screen();
            if (words[0] == "quit")
            {
                Stop();
                return "";
            }
            if (Arguments.TryGetValue(words[0], out needed) && words.Length < needed)
                Note("error " + words[0] + " needs " + (needed - 1) + " argument(s)");
            else if (words[0] == "wait")
                Thread.Sleep(int.Parse(words[1]));
            else if (words[0] == "network")
                NetworkOn = words[1] == "on";
            else if (words[0] != "screen")
                Invoke(() =>
                {
                    try
                    {
                        Execute(words, command);
                    }
                    catch (CommandException e)
                    {
                        Note("error " + e.Message);
                    }
                    catch (Exception e)
                    {
                        Crash(e);
                    }
                    return true;
                });
            WaitIdle();
            return Screen();
        }

        static string Rest(string command, int skip)
        {
            var rest = command.Trim();
            for (int i = 0; i < skip; i++)
                rest = rest.Substring(rest.IndexOf(' ') + 1).TrimStart();
            return rest;
        }

        static readonly Dictionary<string, int> Arguments = new Dictionary<string, int>
        {
            { "tap", 2 }, { "item", 3 }, { "type", 3 }, { "ime", 3 }, { "dialog", 2 }, { "time", 2 }, { "swipe", 3 }, { "drag", 4 },
            { "drawer", 2 }, { "option", 2 }, { "start", 2 }, { "wait", 2 }, { "network", 2 }
        };

        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        void Execute(string[] words, string command)
        {
            var top = Top;
            if (top == null && words[0] != "start")
                throw new CommandException("no activity");
            switch (words[0])
            {
                case "tap":
                    {
                        var view = Find(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                        if (view is EditText)
                            view.RequestFocus();
                        view.PerformClick();
                        break;
                    }
                case "item":
                    Item(List(words[1]), int.Parse(words[2])).PerformClick();
                    break;
                case "type":
                    {
                        var view = words[1] == "dialog" ? Must(TopDialog().View?.Tree().OfType<EditText>().FirstOrDefault(), "no text field in the dialog") : Must(Find(words[1], 0) as TextView, words[1] + " takes no text");
                        view.RequestFocus();
                        view.Type(Rest(command, 2));
                        break;
                    }
                case "ime":
                    Must(Find(words[1], 0) as TextView, words[1] + " takes no text").OnEditorAction(words[2] == "next" ? ImeAction.Next : ImeAction.Done);
                    break;
                case "dialog":
                    {
                        var dialog = TopDialog();
                        var text = Rest(command, 1);
                        int index = dialog.Buttons.FindIndex(b => string.Equals(b.Key, text, StringComparison.OrdinalIgnoreCase));
                        if (index < 0)
                            throw new CommandException("no dialog button " + text);
                        dialog.Press(index);
                        break;
                    }
                case "time":
                    {
                        var picker = Must(TopDialog() as TimePickerDialog, "no time picker");
                        var time = words[1].Split(':');
                        picker.Hour = int.Parse(time[0]);
                        picker.Minute = int.Parse(time[1]);
                        picker.Press(0);
                        break;
                    }
                case "swipe":
                    Swipe(Find(words[1], 0), words[2]);
                    break;
                case "drag":
                    Drag(List(words[1]), int.Parse(words[2]), int.Parse(words[3]));
                    break;
                case "back":
                    {
                        Dialog dialog;
                        lock (dialogs)
                            dialog = dialogs.LastOrDefault(d => d.Owner == top);
                        var drawer = top.Window.Content.Tree().OfType<DrawerLayout>().FirstOrDefault(d => d.Open);
                        if (dialog != null)
                        {
                            if (dialog.Cancelable)
                                dialog.Dismiss();
                        }
                        else if (drawer != null)
                            drawer.CloseDrawers();
                        else
                            top.OnBackPressed();
                        break;
                    }
                case "home":
                    top.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "home"));
                    break;
                case "drawer":
                    {
                        var navigation = Must(top.Window.Content.Tree().OfType<NavigationView>().FirstOrDefault(), "no drawer");
                        var title = Rest(command, 1);
                        IMenuItem item;
                        lock (navigation.NavMenu.Items)
                            item = Must(navigation.NavMenu.Items.FirstOrDefault(i => string.Equals(i.Title, title, StringComparison.OrdinalIgnoreCase)), "no drawer item " + title);
                        navigation.Select(item);
                        break;
                    }
                case "menu":
                    foreach (var item in OptionsMenu(top).Items)
                        Note("menu " + Package.Name("Id", item.ItemId) + " \"" + item.Title + "\"");
                    break;
                case "option":
                    top.OnOptionsItemSelected(Must(OptionsMenu(top).FindItem(Package.IdOf(words[1])), "no option " + words[1]));
                    break;
                case "start":
                    {
                        var type = Must(Package.ActivityType(words[1]), "no activity " + words[1]);
                        var intent = new Intent(ApplicationContext, type).AddFlags(ActivityFlags.NewTask);
                        foreach (var pair in words.Skip(2).Select(w => w.Split(new[] { '=' }, 2)))
                        {
                            if (pair[0] == "action")
                                intent.Action = pair[1];
                            else
                                intent.PutExtra(pair[0], pair[1]);
                        }
                        StartActivity(intent);
                        break;
                    }
                default:
                    throw new CommandException("unknown command " + words[0]);
            }
        }

        static T Must<T>(T value, string error) where T : class
        {
            if (value == null)
                throw new CommandException(error);
            return value;
        }

        RecyclerView List(string idName)
        {
            return Must(Find(idName, 0) as RecyclerView, idName + " is no list");
        }

        static View Item(RecyclerView list, int n)
        {
            lock (list.Holders)
                return Must(n >= 0 && n < list.Holders.Count ? list.Holders[n].ItemView : null, "no item " + n);
        }

        Menu OptionsMenu(Activity activity)
        {
            if (activity.OptionsMenu == null)
            {
                var menu = new Menu();
                activity.OnCreateOptionsMenu(menu);
                activity.OptionsMenu = menu;
            }
            return activity.OptionsMenu;
        }

        Dialog TopDialog()
        {
            var top = Top;
            lock (dialogs)
                return Must(dialogs.LastOrDefault(d => Shows(d, top)), "no dialog");
        }

        /// <summary>Whether the dialog shows over that activity: its own, or one not owned by an activity.</summary>
        static bool Shows(Dialog dialog, Activity top) { return dialog.Owner == top || !(dialog.Owner is Activity); }

        /// <summary>The n-th visible view (from 0) with that id, in the open dialogs and then the activity.</summary>
        View Find(string idName, int n)
        {
            int id = Package.IdOf(idName);
            var view = Roots().SelectMany(VisibleTree).Where(v => v.Id == id).Skip(n).FirstOrDefault();
            if (view == null)
                throw new CommandException("no visible view " + idName + (n > 0 ? " " + n : ""));
            return view;
        }

        IEnumerable<View> Roots()
        {
            var top = Top;
            List<View> roots;
            lock (dialogs)
                roots = dialogs.Where(d => d.View != null && Shows(d, top)).Select(d => d.View).Reverse().ToList();
            if (top != null)
                roots.Add(top.Window.Content);
            return roots;
        }

        static bool Shown(View view)
        {
            return view.Visibility == ViewStates.Visible && !(view is NavigationView && view.Parent is DrawerLayout && !((DrawerLayout)view.Parent).Open);
        }

        static IEnumerable<View> VisibleTree(View view)
        {
            if (!Shown(view))
                yield break;
            yield return view;
            foreach (var child in view.Children)
                foreach (var v in VisibleTree(child))
                    yield return v;
        }

        void Swipe(View view, string direction)
        {
            float dx = direction == "left" ? -300 : direction == "right" ? 300 : 0;
            float dy = direction == "up" ? -300 : direction == "down" ? 300 : 0;
            var down = new MotionEvent(MotionEventActions.Down, 500, 500, 0);
            var up = new MotionEvent(MotionEventActions.Up, 500 + dx, 500 + dy, 100);
            for (var target = view; target != null; target = target.Parent)
                if (target.HasTouch && target.DispatchTouch(down))
                {
                    target.DispatchTouch(up);
                    return;
                }
        }

        void Drag(RecyclerView list, int from, int to)
        {
            dragView = null;
            Item(list, from).PerformLongClick();
            if (dragView == null)
                return;
            View target = list;
            while (target != null && !target.HasDrag)
                target = target.Parent;
            float y = to * RecyclerView.ItemHeight + RecyclerView.ItemHeight / 2;
            foreach (var action in new[] { DragAction.Started, DragAction.Location, DragAction.Drop, DragAction.Ended })
                if (target != null)
                    target.DispatchDrag(new DragEvent(action, 10, action == DragAction.Started || action == DragAction.Ended ? 0 : y, dragState));
            dragView = null;
        }
        #endregion

        #region Screen
        /// <summary>What the device shows: the activity's visible views, list items, open dialogs, then what happened since the last screen (toasts, speech, intents that left the app).</summary>
        public string Screen()
        {
            return Invoke(() =>
            {
                var text = new StringBuilder();
                var top = Top;
                text.AppendLine("== " + (top == null ? "(no activity)" : top.GetType().Name) + " ==");
                if (top != null)
                    Render(top.Window.Content, text, "");
                List<Dialog> shown;
                lock (dialogs)
                    shown = dialogs.Where(d => Shows(d, top)).ToList();
                foreach (var dialog in shown)
                {
                    var picker = dialog as TimePickerDialog;
                    text.AppendLine("-- " + (dialog is ProgressDialog ? "progress" : picker != null ? string.Format("time picker {0:00}:{1:00}", picker.Hour, picker.Minute) : "dialog")
                        + (string.IsNullOrEmpty(dialog.TitleText) ? "" : " title \"" + dialog.TitleText + "\"")
                        + (string.IsNullOrEmpty(dialog.MessageText) ? "" : " message \"" + dialog.MessageText + "\""));
                    if (dialog.View != null)
                        Render(dialog.View, text, "   ");
                    if (dialog.Buttons.Count > 0 && picker == null)
                        text.AppendLine("   buttons: " + string.Join(" | ", dialog.Buttons.Select(b => b.Key)));
                }
                lock (notes)
                {
                    foreach (var note in notes)
                        text.AppendLine("-- " + note);
                    notes.Clear();
                }
                return text.ToString();
            });
        }

        void Render(View view, StringBuilder text, string indent)
        {
            if (!Shown(view))
                return;
            var list = view as RecyclerView;
            var line = Line(view, list != null);
            if (line != null)
                text.AppendLine(indent + line);
            if (list != null)
            {
                List<RecyclerView.ViewHolder> holders;
                lock (list.Holders)
                    holders = list.Holders.ToList();
                for (int i = 0; i < holders.Count; i++)
                    text.AppendLine(indent + "  [" + i + "] " + string.Join(", ", VisibleTree(holders[i].ItemView).Select(v => Line(v, false, true)).Where(l => l != null)));
                return;
            }
            foreach (var child in view.Children)
                Render(child, text, indent);
        }

        string Line(View view, bool isList, bool inItem = false)
        {
            var name = view.Id == 0 ? null : Package.Name("Id", view.Id);
            var content = isList ? ((RecyclerView)view).Holders.Count + " items" : view.Describe();
            var state = (view.Enabled ? "" : " disabled") + (view.Selected ? " selected" : "") + (view.Background == null ? "" : " bg " + view.Background);
            if (content == null && (view is ViewGroup || name == null) && state.Length == 0)
                return null;
            var type = inItem ? "" : " " + view.GetType().Name;
            return (((name ?? "") + type).Trim() + (content == null ? "" : " " + content) + state).Trim();
        }
        #endregion

        /// <summary>The console: runs the app on a device, prints the screen, then one command a line from --script FILE and standard input.</summary>
        public static int Main(Type launcherActivity, string[] args)
        {
            string data = Path.Combine(AppContext.BaseDirectory, "device-data"), script = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                    data = args[i + 1];
                else if (args[i] == "--script")
                    script = args[i + 1];
            }
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var device = new Device(launcherActivity, data);
            device.Start();
            screen.Write(device.Screen());
            var inputs = new List<TextReader>();
            if (script != null)
                inputs.Add(File.OpenText(script));
            inputs.Add(Console.In);
            foreach (var input in inputs)
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    if (input != Console.In || Console.IsInputRedirected)
                        screen.WriteLine("> " + line);
                    screen.Write(device.Run(line));
                    if (line == "quit")
                        Environment.Exit(0);
                }
            }
            device.Stop();
            Environment.Exit(0);
            return 0;
        }
    }

    /// <summary>The app's package as the device installed it: resource ids, layout and menu files, manifest.</summary>
    internal class AppPackage
    {
        readonly Assembly app;
        readonly string folder;
        readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type>();

        public AppPackage(Assembly app)
        {
            this.app = app;
            folder = Path.GetDirectoryName(app.Location);
            Type[] types;
            try
            {
                types = app.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var resource = types.First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (var kind in resource.GetNestedTypes())
                ids[kind.Name] = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue());
            var manifest = Directory.GetFiles(folder, "AndroidManifest.xml", SearchOption.AllDirectories).FirstOrDefault();
            if (manifest != null)
            {
                var root = XDocument.Load(manifest).Root;
                PackageName = LayoutInflater.Attr(root, "package");
                VersionName = LayoutInflater.Attr(root, "versionName");
            }
            foreach (var reference in app.GetReferencedAssemblies())
            {
                try
                {
                    Assembly.Load(reference);
                }
                catch
                {
                }
            }
        }

        public string PackageName { get; }
        public string VersionName { get; }

        /// <summary>The id of a name, also written as in layouts (@+id/name).</summary>
        public int IdOf(string name)
        {
            int id;
            return ids["Id"].TryGetValue(name.Substring(name.IndexOf('/') + 1), out id) ? id : 0;
        }

        public string Name(string kind, int id)
        {
            Dictionary<string, int> names;
            return ids.TryGetValue(kind, out names) ? names.FirstOrDefault(n => n.Value == id).Key : null;
        }

        /// <summary>A drawable resource: a &lt;shape&gt; file gives a GradientDrawable, anything else a plain one.</summary>
        public Android.Graphics.Drawables.Drawable Drawable(string name)
        {
            // Only the root element of the first matching drawable XML file is looked at: a
            // <shape> root gives a GradientDrawable, and anything else gives a plain Drawable with
            // its Name set. Android inflates the drawable type the file declares and loads image
            // files as bitmaps.
            var file = Directory.GetFiles(folder, name + ".xml", SearchOption.AllDirectories).FirstOrDefault(f => Path.GetFileName(Path.GetDirectoryName(f)).StartsWith("drawable"));
            var drawable = file != null && XDocument.Load(file).Root.Name.LocalName == "shape" ? new Android.Graphics.Drawables.GradientDrawable() : new Android.Graphics.Drawables.Drawable();
            drawable.Name = name;
            return drawable;
        }

        public Type ActivityType(string name)
        {
            return app.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Activity).IsAssignableFrom(t));
        }

        public string ResourceFile(string kind, string name)
        {
            var file = Path.Combine(folder, "Resources", kind, name + ".xml");
            if (File.Exists(file))
                return file;
            file = Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Path.GetFileName(Path.GetDirectoryName(f)), kind, StringComparison.OrdinalIgnoreCase));
            if (file == null)
                throw new FileNotFoundException("no " + kind + " resource " + name);
            return file;
        }

        /// <summary>The view type of a layout element: plain names from the framework, dotted names from any loaded assembly.</summary>
        public Type ViewType(string element, bool hasChildren)
        {
            return viewTypes.GetOrAdd(element, e =>
            {
                var type = e.Contains(".")
                    ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(e, false, true)).FirstOrDefault(t => t != null)
                    : typeof(View).Assembly.GetType("Android.Widget." + e);
                if (type != null && typeof(View).IsAssignableFrom(type))
                    return type;
                Console.Error.WriteLine("device: no view type for <" + e + ">");
                // An element with no matching view type is logged to standard error and inflated
                // as a FrameLayout if it has children, or a plain View if not. Android's
                // LayoutInflater throws an InflateException for a class it cannot find.
                return hasChildren ? typeof(FrameLayout) : typeof(View);
            });
        }
    }

    /// <summary>Watches the work the app leaves running off the UI thread: thread-pool items, HTTP requests, Task.Delay.</summary>
    internal class Quiet : EventListener
    {
        static Quiet instance;
        static long requests;
        static MeterListener meters;
        readonly ConcurrentDictionary<int, long> delays = new ConcurrentDictionary<int, long>();

        public static void Start()
        {
            lock (typeof(Quiet))
            {
                if (instance != null)
                    return;
                instance = new Quiet();
                meters = new MeterListener();
                meters.InstrumentPublished = (instrument, listener) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                        listener.EnableMeasurementEvents(instrument);
                };
                meters.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref requests, value));
                meters.Start();
            }
        }

        public static bool Busy
        {
            get
            {
                long now = Environment.TickCount64;
                return ThreadPool.PendingWorkItemCount > 0 || Interlocked.Read(ref requests) > 0 || instance.delays.Values.Any(t => now - t < 3000);
            }
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Threading.Tasks.TplEventSource")
                EnableEvents(source, EventLevel.Informational, (EventKeywords)8);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            long started;
            // A test host polls its parent process with short delays (ProcessWaitState): those are not the app's.
            if (e.EventName == "TraceOperationBegin" && "Task.Delay".Equals(e.Payload[1]) && !Environment.StackTrace.Contains("ProcessWaitState"))
                delays[(int)e.Payload[0]] = Environment.TickCount64;
            else if (e.EventName == "TraceOperationEnd")
                delays.TryRemove((int)e.Payload[0], out started);
        }
    }
}
