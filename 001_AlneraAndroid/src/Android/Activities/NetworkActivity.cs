/*
 * Screen shown when the host is unreachable. Its button checks reachability again and starts
 * SplashscreenActivity on success, or shows an alert otherwise; back must be pressed twice within
 * two seconds to close it.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using ALNERA.Services.Common;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Runtime;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "NetworkActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class NetworkActivity : Activity
    {
        Button refreshBtn;
        IInternetAvailability internetAvailability;
        /// <summary>
        /// Created on each failed retry, just before the alert is shown.
        /// </summary>
        IAlertService alertService;
        /// <summary>
        /// True for 2000 ms after a first back press; a second press in that window finishes the
        /// activity.
        /// </summary>
        bool doubleBackToExitPressedOnce;

        #region Methods     
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen |
                            WindowManagerFlags.TurnScreenOn);

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NetworkView);

            internetAvailability = new InternetAvailability();
            refreshBtn = FindViewById<Button>(Resource.Id.actionBtn);
            refreshBtn.Click += (sender, e) =>
            {
                if (internetAvailability.IsHostReachable())
                {
                    // Starts the flow again at the splash screen; this activity is not finished
                    // here.
                    StartActivity(new Intent(global::Android.App.Application.Context, typeof(SplashscreenActivity)));
                }
                else
                {
                    alertService = new AlertService();
                    alertService.ShowAlert("No internet connection please try again later!", this);
                }
            };
            LoadControlDetails();
        }

        /// <summary>
        /// This method is used to set setting of back press
        /// </summary>
        public override void OnBackPressed()
        {
            // The first press only arms the flag and shows a toast; the posted callback disarms it
            // after two seconds.
            if (doubleBackToExitPressedOnce)
            {
                base.OnBackPressed();

                Finish();
                return;
            }

            this.doubleBackToExitPressedOnce = true;
            Toast.MakeText(this, "Press to exit", ToastLength.Short).Show();

            new Handler().PostDelayed(() => { doubleBackToExitPressedOnce = false; }, 2000);
        }
        #endregion
    }
}
