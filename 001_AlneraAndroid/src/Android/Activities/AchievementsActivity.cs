/*
 * Shows a portrait-only achievements screen by inflating its layout into the content frame looked
 * up after base setup.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "AchievementsActivity",ScreenOrientation =ScreenOrientation.Portrait)]
    public class AchievementsActivity : ALNERACompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Flags go on before base.OnCreate; TurnScreenOn wakes the display when shown,
            // Fullscreen hides the status bar.
            Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.Fullscreen);
            base.OnCreate(savedInstanceState);
            FrameLayout container = (FrameLayout)FindViewById(Resource.Id.content_frame);

            // Passing container as root attaches the inflated view as its child.
            LayoutInflater.Inflate(Resource.Layout.LayoutAchievements, container);
        }
    }
}
