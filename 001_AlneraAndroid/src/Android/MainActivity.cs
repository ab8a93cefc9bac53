/*
 * Launcher activity that Android starts first (MainLauncher = true). On creation it only shows the
 * Splashscreen layout and does nothing else.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using ALNERA.Services;


namespace ALNERA.Android
{
    [Activity(Label = "MainActivity", MainLauncher = true)]
    public class MainActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Content comes from the Splashscreen layout resource, with no views wired up here.
            SetContentView(Resource.Layout.Splashscreen);
        }
    }
}
