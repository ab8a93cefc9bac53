// Stand-in for the Android framework (written from the app's calls): activities, dialogs, the UI thread, text-to-speech.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { }
        public string Resource { get; set; }
    }

    public class Application : Context
    {
        /// <summary>The application context of the running device.</summary>
        public static Context Context { get { return Device.Current == null ? null : Device.Current.ApplicationContext; } }

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        Window window;
        internal bool Resumed, Destroyed;
        internal Menu OptionsMenu;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsFinishing { get; private set; }
        public View CurrentFocus { get; internal set; }
        public Window Window { get { return window ?? (window = new Window(this)); } }
        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }
        public MenuInflater MenuInflater { get { return new MenuInflater(this); } }
        public FragmentManager FragmentManager { get { return new FragmentManager(this); } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnBackPressed() { Finish(); }

        internal void PerformCreate() { OnCreate(null); OnStart(); }
        internal void PerformResume() { Resumed = true; OnResume(); }
        internal void PerformPause() { Resumed = false; OnPause(); }
        internal void PerformDestroy() { Destroyed = true; OnDestroy(); }

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public View FindViewById(int id) { return Window.Content.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void RunOnUiThread(Action action) { Device.RunOnUiThread(action); }

        /// <summary>
        /// The request code is dropped and this just starts the activity, unlike Android, where the
        /// started activity's result returns to OnActivityResult with that code.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) { StartActivity(intent); }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which applies the given enter and exit
        /// animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void Finish()
        {
            IsFinishing = true;
            Device.Finish(this);
        }

        public void FinishAffinity() { Device.FinishAll(); }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Activity;

        internal FragmentManager(Activity activity) { Activity = activity; }
    }

    public class DialogFragment : Java.Lang.Object
    {
        public Activity Activity { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) { return null; }

        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            var dialog = OnCreateDialog(null);
            if (dialog != null)
                dialog.Show();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Context Owner;
        internal string TitleText, MessageText;
        internal View View;
        internal bool Cancelable = true;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public Dialog(Context context) { Owner = context; }

        public void Show() { Device.Of(Owner).ShowDialog(this); }

        public void Dismiss() { Device.Of(Owner).DismissDialog(this); }

        /// <summary>Presses a button of the dialog: its handler runs and the dialog closes.</summary>
        internal virtual void Press(int index)
        {
            Dismiss();
            Buttons[index].Value?.Invoke(this, new DialogClickEventArgs());
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.TitleText = title; return this; }
            public Builder SetMessage(string message) { dialog.MessageText = message; return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            /// <summary>
            /// Positive and negative buttons are appended to one list in call order, so calling
            /// either setter twice adds a second button, unlike Android, where each kind has one
            /// slot that a later call replaces.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(text, handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(text, handler); }

            Builder Button(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public AlertDialog Create() { return dialog; }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        /// <summary>
        /// The indeterminate argument is ignored here, unlike Android, which uses it to choose a
        /// spinning or a bar progress display.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context);
            dialog.TitleText = title;
            dialog.MessageText = message;
            dialog.Show();
            return dialog;
        }

        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> callBack;
        internal int Hour, Minute;

        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.callBack = callBack;
            Hour = hourOfDay;
            Minute = minute;
            Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>("OK", null));
            Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>("Cancel", null));
        }

        internal override void Press(int index)
        {
            Dismiss();
            if (index == 0)
                callBack?.Invoke(this, new TimeSetEventArgs(Hour, Minute));
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always 24 in this stub, unlike Android, where it reports the API level of the
            /// running device.
            /// </summary>
            public static int SdkInt { get { return 24; } }
        }
    }

    /// <summary>Posts work to the UI thread of the device.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Device device = Device.Current;

        public bool PostDelayed(Action action, long delayMillis)
        {
            device.Post(action, delayMillis);
            // Always true here, unlike Android, which returns false when the message could not be
            // queued because its looper is exiting.
            return true;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Speech.Tts
{
    using Android.Content;

    public enum OperationResult { Error = -1, Success = 0 }

    public enum QueueMode { Flush = 0, Add = 1 }

    /// <summary>Speaks by writing what it says on the device screen.</summary>
    public class TextToSpeech : Java.Lang.Object
    {
        readonly Context context;

        public TextToSpeech(Context context, IOnInitListener listener, string engine)
        {
            this.context = context;
            // Initialization is always reported as Success on a later UI-thread turn, unlike
            // Android, which reports Error when no engine could be bound.
            Device.Of(context).Post(() => listener.OnInit(OperationResult.Success), 0);
        }

        /// <summary>
        /// Always false in this stub, unlike Android, which is true while speech is queued or
        /// playing.
        /// </summary>
        public bool IsSpeaking { get { return false; } }

        public void SetLanguage(Java.Util.Locale loc) { }
        /// <summary>
        /// Pitch, rate and silence requests have no effect here yet still report Success, unlike
        /// Android, where they change or queue the actual speech output.
        /// </summary>
        public OperationResult SetPitch(float pitch) { return OperationResult.Success; }
        public OperationResult SetSpeechRate(float speechRate) { return OperationResult.Success; }
        public OperationResult PlaySilence(long durationInMs, QueueMode queueMode, IDictionary<string, string> parameters) { return OperationResult.Success; }
        public OperationResult Stop() { return OperationResult.Success; }
        public void Shutdown() { }

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> parameters)
        {
            if (!string.IsNullOrEmpty(text))
                Device.Of(context).Note("speech \"" + text + "\"");
            return OperationResult.Success;
        }

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }
    }
}
