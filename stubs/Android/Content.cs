// Stand-in for the Android framework (written from the app's calls): contexts, intents, preferences, packages, network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, ClearTask = 0x8000, ClearTop = 0x4000000, NewTask = 0x10000000 }

    public enum FileCreationMode { Private = 0 }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";

        internal Device Device;

        public PackageManager PackageManager { get { return new PackageManager(Device.Package); } }
        public string PackageName { get { return Device.Package.PackageName; } }
        public Resources Resources { get { return new Resources(Device.Package); } }

        public void StartActivity(Intent intent) { Device.StartActivity(intent); }

        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == InputMethodService)
                return new Android.Views.InputMethods.InputMethodManager();
            if (name == ConnectivityService)
                return new Android.Net.ConnectivityManager(Device);
            return null;
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return Device.Preferences(name); }

        public Java.IO.File[] GetExternalCacheDirs()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Device.DataDir, "cache"));
            return new[] { new Java.IO.File(dir.FullName) };
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        internal Type Component;
        internal string MimeType;

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        internal ActivityFlags Flags;

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetType(string type) { MimeType = type; return this; }
        public Intent PutExtra(string name, object value) { Extras[name] = value; return this; }

        public string GetStringExtra(string name)
        {
            object value;
            return Extras.TryGetValue(name, out value) ? value as string : null;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent("android.intent.action.CHOOSER").PutExtra("android.intent.extra.INTENT", target).PutExtra("android.intent.extra.TITLE", title);
        }

        /// <summary>The intent as the device screen shows one that leaves the app.</summary>
        public override string ToString()
        {
            var text = Action + (Data == null ? "" : " " + Data) + (MimeType == null ? "" : " type=" + MimeType);
            foreach (var extra in Extras)
            {
                var name = extra.Key.Substring(extra.Key.LastIndexOf('.') + 1);
                var list = extra.Value as string[];
                var value = list != null ? "[" + string.Join(",", list) + "]" : extra.Value is Intent ? "(" + extra.Value + ")" : "\"" + extra.Value + "\"";
                text += " " + name + "=" + value;
            }
            return text;
        }
    }

    public class ClipData : Java.Lang.Object
    {
        /// <summary>
        /// The label and text are dropped and the clip holds nothing, unlike Android, whose
        /// ClipData keeps them as its first item.
        /// </summary>
        public static ClipData NewPlainText(string label, string text) { return new ClipData(); }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept in an XML file in the device's data folder.</summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
                foreach (var e in XDocument.Load(file).Root.Elements("string"))
                    values[(string)e.Attribute("name")] = e.Value;
        }

        public string GetString(string key, string defValue)
        {
            lock (values)
            {
                string value;
                return values.TryGetValue(key, out value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }

            /// <summary>
            /// Apply writes the file at once through Commit on the caller's thread, where Android
            /// updates memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() { Commit(); }

            public bool Commit()
            {
                lock (prefs.values)
                {
                    // A null value is stored as null here, so GetString returns null rather than
                    // the default until the file is read again, whereas Android treats putString
                    // with null as removing the key.
                    foreach (var change in changes)
                        prefs.values[change.Key] = change.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                    new XDocument(new XElement("map", prefs.values.Where(v => v.Value != null).Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(prefs.file);
                }
                // Commit always reports true here, and a failed write throws instead of returning
                // false as on Android.
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        readonly AppPackage package;

        internal PackageManager(AppPackage package) { this.package = package; }

        /// <summary>
        /// Both arguments are ignored and the app's own package comes back for any name, where
        /// Android throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return new PackageInfo { PackageName = package.PackageName, VersionName = package.VersionName };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        readonly AppPackage package;

        internal Resources(AppPackage package) { this.package = package; }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            return new Android.Graphics.Drawables.Drawable { Name = package.Name("Drawable", id) ?? package.Name("Mipmap", id) };
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uri;

        Uri(string uri) { this.uri = uri; }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        public override string ToString() { return uri; }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; internal set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        readonly Device device;

        internal ConnectivityManager(Device device) { this.device = device; }

        public NetworkInfo ActiveNetworkInfo { get { return device.NetworkOn ? new NetworkInfo { IsConnected = true } : null; } }
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
        }
    }
}
