/*
 * Shows the message history screen: it sets fullscreen window flags, lets ALNERACompatActivity
 * build its base layout, then inflates MessageHistory_layout into the base layout's content_frame.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Webkit;
using ALNERA.Android.Common;
using ALNERA.Services;
using Android.Content.PM;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "MessageHistoryActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MessageHistoryActivity : ALNERACompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            this.Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            // The content_frame view comes from the layout set up by base.OnCreate, so this lookup
            // must run after that call.
            FrameLayout contentFrameLayout = (FrameLayout)FindViewById(Resource.Id.content_frame);
            this.LayoutInflater.Inflate(Resource.Layout.MessageHistory_layout, contentFrameLayout);
        }
    }
}
