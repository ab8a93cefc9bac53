/*
 * Adds a TextView helper that centres text on both axes by overwriting its gravity.
 */
using Android.Views;
using Android.Widget;

namespace ALNERA.Android.Common
{
    public static class TextViewExtensions
    {
        public static void SetCenterAligned(this TextView textView)
        {
            textView.Gravity = GravityFlags.Center;
        }
    }
}
