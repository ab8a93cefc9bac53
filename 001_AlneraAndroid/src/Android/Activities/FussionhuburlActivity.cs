/*
 * Screen that takes a fusion hub value before login. On creation it checks connectivity and sets
 * the session language from the last logged-in language, defaulting to "1", so the labels come out
 * localized. The submit button and the keyboard's Done action both hide the keyboard and call
 * AuthenticateFusionHubURL. That method checks the value through the UI service, and on success it
 * stores the key and opens a fresh login screen. Back must be pressed twice within two seconds to
 * leave.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using ALNERA.Services.Common;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "FussionhuburlActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FussionhuburlActivity : Activity
    {
        private Button submitBtn;

        private TextView titleTv;

        private EditText fussionhuburlEdt;

        /// <summary>
        /// Used here only for label lookups; authentication goes through uiService.
        /// </summary>
        private IIPSOSService service;

        private IUIService uiService;

        private IInternetAvailability internetAvailability;

        private RelativeLayout relativeLayout;

        /// <summary>
        /// Set by the first back press and cleared by a callback posted for 2000 ms later; a second
        /// press while it is set closes the screen.
        /// </summary>
        private bool doubleBackToExitPressedOnce = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.Fullscreen);

            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.LayoutFussionHubURLActivity);
            service = new ALNERAService();
            uiService = new UIService();
            this.internetAvailability = new InternetAvailability();
            // When the host is unreachable this opens NetworkActivity on a cleared task, but
            // OnCreate still goes on to set up this screen.
            this.checkNetWork();
            if (AppSession.LaunchLanguageDetail != null)
            {
                // Language ID used when no last logged-in language is stored.
                var langID = "1";
                if (App.LastLoggedInLanguage != null && !String.IsNullOrEmpty(App.LastLoggedInLanguage))
                {
                    langID = App.LastLoggedInLanguage;
                }
                // langID must be numeric for Convert.ToInt32, and the result of FirstOrDefault is
                // read directly, so the list needs an entry with that ID.
                var language = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == Convert.ToInt32(langID)).FirstOrDefault();
                AppSession.SelectedLanguageID = language.LanguageID.ToString();

            }
            this.submitBtn = FindViewById<Button>(Resource.Id.submitBtn);
            this.submitBtn.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.AC_SubmitButton.ToString());
            this.titleTv = FindViewById<TextView>(Resource.Id.titleTv);
            this.titleTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.AC_Fusionhub.ToString());
            this.fussionhuburlEdt = FindViewById<EditText>(Resource.Id.fussionhuburlEdt);
            this.fussionhuburlEdt.Hint = service.GetResourceValue(ALNERAService.EnumResourceLabels.AC_Fusionhub.ToString());
            relativeLayout = FindViewById<RelativeLayout>(Resource.Id.fusionContainer);
            // Tapping the background hides the soft keyboard when a view has focus.
            this.relativeLayout.Click += (o, e) =>
            {
                var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                if (CurrentFocus != null)
                    imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            };
            submitBtn.Click += (sender, e) =>
            {

                if (!this.checkNetWork())
                    return;
                this.HideKeypad();
                AuthenticateFusionHubURL();
            };
           

            fussionhuburlEdt.SetSingleLine(true);
            fussionhuburlEdt.SetImeActionLabel("Done", ImeAction.Done);
            fussionhuburlEdt.EditorAction += FusionHubEditorActionListener;
        }

      
        /// <summary>
        /// Returns true when the host is reachable. Otherwise it starts NetworkActivity with
        /// ClearTop, NewTask and ClearTask so this screen's task is replaced, and returns false.
        /// </summary>
        private bool checkNetWork()
        {
            if (!internetAvailability.IsHostReachable())
            {
                Intent intent = new Intent(this, typeof(NetworkActivity));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                return false;
            }
            return true;
        }

        public override void OnBackPressed()
        {
            if (this.doubleBackToExitPressedOnce)
            {
                base.OnBackPressed();
                Finish();
            }
            else
            {
                this.doubleBackToExitPressedOnce = true;
                Toast.MakeText(this, "Press to exit", ToastLength.Short).Show();
                new Handler().PostDelayed(() =>
                {
                    doubleBackToExitPressedOnce = false;
                }, 2000);
            }
        }

        void HideKeypad()
        {
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            if (CurrentFocus != null)
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
        }
        /// <summary>
        /// Only the Done action is handled; any other action is left unhandled for default
        /// processing.
        /// </summary>
        void FusionHubEditorActionListener(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == ImeAction.Done)
            {
                HideKeypad();
                AuthenticateFusionHubURL();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A blank entry only shows the blank message. A valid result stores its SerialKeyValue,
        /// clears the saved username and password, sets remember-password to the string "false",
        /// and starts LoginActivity on a cleared task. An invalid result shows its own message, and
        /// any exception shows the exception's message.
        /// </summary>
        void AuthenticateFusionHubURL()
        {
            try
            {
                if (string.IsNullOrEmpty(this.fussionhuburlEdt.Text.Trim()))
                {
                    var alertView = new AlertService();
                    alertView.ShowAlert(this.uiService.GetResourceValue(ALNERAService.EnumResourceLabels.EMesg_BlankFusion.ToString()), this);
                    return;
                }
                var authenticate = this.uiService.AuthenticateSerialKey(fussionhuburlEdt.Text.Trim());
                if (authenticate.IsValid)
                {
                    App.SerialKey = authenticate.SerialKeyValue;
                    App.Username = string.Empty;
                    App.Password = string.Empty;
                    App.RememberPassword = "false";
                    Intent intent = new Intent(Application.Context, typeof(LoginActivity));
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }
                else
                {
                    var alertView = new AlertService();
                    alertView.ShowAlert(authenticate.Message, this);
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }

        }

    }
}
