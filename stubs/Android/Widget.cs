// Stand-in for the Android framework (written from the app's calls): widgets, text input, graphics.
using System;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum ToastLength { Short = 0 }

    public class TextView : View
    {
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context) { }

        /// <summary>
        /// Setting Text here skips the input filters, which only Type applies; Android's TextView
        /// runs its filters on SetText too.
        /// </summary>
        public string Text { get; set; } = "";
        public string Hint { get; set; }
        public float TextSize { get; set; }
        public GravityFlags Gravity { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>
        /// This setter and the ones down to SetCursorVisible keep nothing, so colour, single-line
        /// mode, IME label, input type and cursor have no effect here, unlike on Android.
        /// </summary>
        public void SetTextColor(Color color) { }
        public void SetSingleLine() { }
        public void SetSingleLine(bool singleLine) { }
        public void SetImeActionLabel(string label, ImeAction actionId) { }
        public void SetRawInputType(InputTypes type) { }
        public void SetCursorVisible(bool visible) { }
        public void SetFilters(IInputFilter[] filters) { this.filters = filters; }

        /// <summary>Types text as a keyboard would: each character goes through the input filters.</summary>
        internal void Type(string text)
        {
            Text = "";
            foreach (char c in text)
            {
                var typed = (Java.Lang.ICharSequence)new Java.Lang.String(c.ToString());
                foreach (var filter in filters)
                {
                    var s = typed.ToString();
                    typed = filter.FilterFormatted(typed, 0, s.Length, new SpannedString(Text), Text.Length, Text.Length) ?? typed;
                }
                Text += typed.ToString();
            }
        }

        internal bool OnEditorAction(ImeAction action)
        {
            var args = new EditorActionEventArgs(false, action);
            EditorAction?.Invoke(this, args);
            return args.Handled;
        }

        public override string Describe()
        {
            return "\"" + Text + "\"" + (string.IsNullOrEmpty(Hint) ? "" : " hint \"" + Hint + "\"");
        }

        public interface IOnEditorActionListener
        {
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId) { Handled = handled; ActionId = actionId; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }

        public bool Checked { get; set; }

        internal override bool PerformClick()
        {
            if (Enabled)
                Checked = !Checked;
            return base.PerformClick();
        }

        public override string Describe()
        {
            return base.Describe() + (Checked ? " checked" : " unchecked");
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        internal override bool PerformClick()
        {
            if (Enabled && Checked)
                Checked = false;
            return base.PerformClick();
        }
    }

    public class ImageView : View
    {
        string image;

        public ImageView(Context context) : base(context) { }

        public void SetImageResource(int resId) { image = Device.Of(Context).Package.Name("Drawable", resId) ?? Device.Of(Context).Package.Name("Mipmap", resId); }
        public void SetImageBitmap(Bitmap bitmap) { image = "bitmap " + bitmap.Width + "x" + bitmap.Height; }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { image = drawable == null ? null : "drawable"; }

        public override string Describe() { return image == null ? null : "image " + image; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        /// <summary>
        /// Scrolls nothing and always returns true; Android's ScrollView returns whether the scroll
        /// moved.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) { return true; }
    }

    public class Toast : Java.Lang.Object
    {
        readonly Context context;
        readonly string text;

        Toast(Context context, string text) { this.context = context; this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(context, text); }

        public void Show() { Device.Of(context).Note("toast \"" + text + "\""); }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassNumber = 2, NumberFlagDecimal = 0x2000 }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    internal class SpannedString : Java.Lang.String, ISpanned
    {
        public SpannedString(string value) : base(value) { }
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        readonly int max;

        public InputFilterLengthFilter(int max) { this.max = max; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Same arithmetic as Android's LengthFilter, but a cut that would split a surrogate
            // pair is not moved back one char as it is on Android.
            int keep = max - (dest.Length() - (dend - dstart));
            if (keep >= end - start)
                return null;
            return new Java.Lang.String(keep <= 0 ? "" : source.ToString().Substring(start, keep));
        }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }
}

namespace Android.Util { internal static class Imported { } }

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public byte R, G, B, A;

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color LightBlue { get { return new Color(173, 216, 230, 255); } }
        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }

        public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue, 255); }

        public static Color ParseColor(string colorString)
        {
            // Takes hex only; Android's ParseColor also accepts colour names such as "red", which
            // throw a FormatException here.
            uint v = Convert.ToUInt32(colorString.TrimStart('#'), 16);
            if (colorString.Length <= 7)
                v |= 0xff000000;
            return new Color((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24));
        }

        public override string ToString() { return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", A, R, G, B); }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height) { Width = width; Height = height; }

        internal readonly int Width, Height;
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var image = SkiaSharp.SKBitmap.Decode(new ArraySegment<byte>(data, offset, length).ToArray()))
                return image == null ? null : new Bitmap(image.Width, image.Height);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal string Name;

        public override string ToString() { return Name ?? "drawable"; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }

        public override string ToString() { return Color.ToString(); }
    }

    /// <summary>A shape drawable (a layout background whose XML is a &lt;shape&gt;); it shows its colour.</summary>
    public class GradientDrawable : Drawable
    {
        public void SetColor(Color color) { Name = color.ToString(); }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }

        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        public override string ToString() { return Bitmap == null ? "bitmap" : "bitmap " + Bitmap.Width + "x" + Bitmap.Height; }
    }
}
