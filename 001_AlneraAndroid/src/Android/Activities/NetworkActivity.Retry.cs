/*
 * Wires the network-error screen's buttons and texts, and runs the retry that sends the user back
 * to the splash screen. LoadControlDetails looks up the views, fills their texts from UIService
 * resource labels and hooks both buttons to RetryConnection. It must run after the activity's
 * layout is set, since it uses FindViewById. RetryConnection checks reachability on the calling
 * thread and shows a spinner. When the session has no launch language list, it fetches one on a
 * background thread. It then returns to the UI thread to store the chosen language in AppSession
 * and restart SplashscreenActivity.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using ALNERA.Services.Common;
using Debug = System.Diagnostics.Debug;

namespace ALNERA.Android.Activities
{
    public partial class NetworkActivity : Activity
    {
        private Button retryButton;

        private Button multilingualButton;

        private TextView networkErrorTv;

        private TextView networkMessageTv;

        private void LoadControlDetails()
        {
            UIService service = new UIService();
            retryButton = FindViewById<Button>(Resource.Id.retryButton);
            multilingualButton = FindViewById<Button>(Resource.Id.multilguaButton);
            // The language button shows only once AppSession holds launch language details; with
            // none it is Gone and takes no layout space.
            multilingualButton.Visibility = AppSession.LaunchLanguageDetail != null ? ViewStates.Visible : ViewStates.Gone;
            this.networkErrorTv = FindViewById<TextView>(Resource.Id.networkErrorTv);
            this.networkMessageTv = FindViewById<TextView>(Resource.Id.networkMessageTv);
            networkErrorTv.SetCenterAligned();
            networkMessageTv.SetCenterAligned();
            // Each label key is the enum member's name, so renaming an EnumResourceLabels member
            // changes the key that is looked up.
            this.retryButton.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.NA_RetryConnectButton.ToString());
            this.multilingualButton.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.NA_ChangeMultilingualConnectButton.ToString());
            this.networkErrorTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.NA_UnableToConnectionMessage.ToString());
            this.networkMessageTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.NA_ConnectProperlyMessage.ToString());


            // Both buttons run the same retry with reloadLanguages true, which is what makes the
            // background work fetch languages.
            retryButton.Click += (o, e) =>
            {
                RetryConnection(true);
            };
            this.multilingualButton.Click += (o, e) =>
            {
                RetryConnection(true);
            };
        }

        private void RetryConnection(bool reloadLanguages)
        {
            // With no reachable host a tap does nothing at all: no dialog and no message, so the
            // user stays here and can tap again.
            if (!this.internetAvailability.IsHostReachable())
            {
                return;
            }
            UIService service = new UIService();
            // The last argument makes the spinner indeterminate; it is shown before the thread
            // starts, and the branches below dismiss it on the UI thread.
            var progressDialog = ProgressDialog.Show(this, "", service.GetResourceValue(ALNERAService.EnumResourceLabels.Progress_Please_Wait.ToString()), true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // The network call runs on a plain thread so the UI thread is not blocked; the .Result
            // below waits on this thread only.
            new Thread(new ThreadStart(delegate
            {
                if (reloadLanguages)
                {
                    ALNERAService alneraService = new ALNERAService();
                    // Fetches only when the session has no language list yet; otherwise
                    // launchLanguageDetail stays null and the else branch below is taken.
                    var launchLanguageDetail = AppSession.LaunchLanguageDetail == null ? alneraService.GetInitialLanguage().Result : null;
                    // Back on the UI thread, because the dialog and the activity start must run
                    // there.
                    RunOnUiThread(() =>
                    {                        
                        try
                        {
                            if (AppSession.LaunchLanguageDetail == null)
                            {
                                progressDialog.Dismiss();
                                // The result is used only when ValidateObject accepts it and it
                                // holds at least one language; otherwise the dialog closes and the
                                // screen stays as it is.
                                if (service.ValidateObject(launchLanguageDetail, this))
                                {
                                    if (launchLanguageDetail.Languages.Count > 0)
                                    {

                                        AppSession.LaunchLanguageDetail = launchLanguageDetail;
                                        // Picks the last logged-in language when
                                        // App.LastLoggedInLanguage has text, else the language
                                        // with ID 1; for example, "3" selects the entry whose
                                        // LanguageID is 3 and stores "3" as SelectedLanguageID.
                                        if (App.LastLoggedInLanguage != null && !String.IsNullOrEmpty(App.LastLoggedInLanguage))
                                        {
                                            var language = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == Convert.ToInt32(App.LastLoggedInLanguage)).FirstOrDefault();
                                            AppSession.SelectedLanguageID = language.LanguageID.ToString();
                                        }
                                        else
                                        {
                                            var language = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == 1).FirstOrDefault();
                                            AppSession.SelectedLanguageID = language.LanguageID.ToString();
                                        }
                                        // If a SplashscreenActivity is already in the task,
                                        // ClearTop closes the activities above it, this one
                                        // included, instead of stacking another copy on top.
                                        Intent intent = new Intent(Application.Context, typeof(SplashscreenActivity));
                                        intent.AddFlags(ActivityFlags.ClearTop);
                                        StartActivity(intent);
                                        OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                                    }
                                }
                            }
                            else
                            {
                                // A language list was already in the session, so nothing was
                                // fetched; the splash screen restarts at once, without the
                                // enter/exit animations used above.
                                Debug.WriteLine(AppSession.LaunchLanguageDetail.Message);
                                progressDialog.Dismiss();
                                StartActivity(new Intent(Application.Context, typeof(SplashscreenActivity)).AddFlags(ActivityFlags.ClearTop));
                                return;
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the language handling only closes the dialog,
                            // leaving the user on this screen.
                            progressDialog.Dismiss();
                        }

                    });
                }
                else
                {
                    // Without a language reload the dialog is simply closed; neither button
                    // handler above takes this path, since both pass true.
                    RunOnUiThread(() => progressDialog.Dismiss());
                }
            })).Start();
        }
    }
}
