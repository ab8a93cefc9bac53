/*
 * Launch screen that loads the startup language and label resources, checks for a forced app
 * update, and then routes the user onward. OnResume loads resources on a background thread and
 * returns to the UI thread for the language choice and update check. When no update blocks
 * startup, SimulateStartup waits briefly and then either signs in with stored credentials through
 * ValidateTokenAndLoad or opens the network screen. Users without a serial key go to
 * FussionhuburlActivity; those without remembered or valid credentials go to login. A TextToSpeech
 * engine speaks a notice when App.GoogleAssitantMenuItem is set but nobody can be signed in.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Linq;
using ALNERA.Android.Common;
using ALNERA.Services;
using ALNERA.Services.Common;
using Android.Content.Res;
using Android.Speech.Tts;
using Java.Util;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "Alnera Traffic Count", MainLauncher = true, Icon = "@drawable/app_logo", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashscreenActivity : Activity, TextToSpeech.IOnInitListener
    {
        IInternetAvailability internetAvailability;
        IIPSOSService service;
        IUIService uiService;
        Intent myIntent;
        IAlertService alertService;
        public TextToSpeech textToSpeech;
        Locale lang;
        /// <summary>
        /// OnInit speaks whatever this holds when the engine finishes initializing;
        /// ValidateTokenAndLoad sets it before calling speak.
        /// </summary>
        string VoiceResponse;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Splashcreen);
            internetAvailability = new InternetAvailability();
            service = new ALNERAService();
            uiService = new UIService();

            // This activity is the init listener, so OnInit runs once the engine is ready, not
            // during this call.
            textToSpeech = new TextToSpeech(this, this, "com.google.android.tts");
            lang = Locale.Default;
            textToSpeech.SetLanguage(lang);
            textToSpeech.SetPitch(1);
            // Normal pitch and three quarters of normal speaking speed.
            textToSpeech.SetSpeechRate(0.75f);
            alertService = new AlertService();
        }
        public void speak(string wordsToSay)
        {
            // Flush drops anything still queued, so only the newest message is spoken.
            textToSpeech.Speak(wordsToSay, QueueMode.Flush, null);
        }
        void TextToSpeech.IOnInitListener.OnInit(OperationResult status)
        {
            // On an init error the default locale is applied; on success the locale chosen in
            // OnCreate is applied and the pending VoiceResponse is spoken.
            if (status == OperationResult.Error)
            {
                textToSpeech.SetLanguage(Locale.Default);
            }
            if (status == OperationResult.Success)
            {
                textToSpeech.SetLanguage(lang);
                speak(VoiceResponse);
            }
        }
        /// <summary>
        /// Runs every time the activity returns to the foreground, so loading, the update check and
        /// routing all repeat then.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // the launch languages and labels load off the UI thread
            new System.Threading.Thread(() =>
            {
                // Result blocks until each service call finishes, which is why this work runs on
                // its own thread.
                AppSession.LaunchLanguageDetail = service.GetInitialLanguage().Result;
                // Without a stored last language, label resources for language 1 are loaded.
                if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                {
                    AppSession.ResourceDetail = service.GetInitialResources(Convert.ToInt32(App.LastLoggedInLanguage)).Result;
                }
                else
                {
                    AppSession.ResourceDetail = service.GetInitialResources(1).Result;
                }

                // Returns to the UI thread because ForceToUpdate may build and show a dialog.
                RunOnUiThread(() =>
                {
                    // set launch setting language by default
                    // check of language id is available is session
                    if (AppSession.LaunchLanguageDetail != null)
                    {
                        string langID = "1";
                        if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                        {
                            langID = App.LastLoggedInLanguage;
                        }
                        // Example: LastLoggedInLanguage "3" selects the language with ID 3 and
                        // stores "3" as SelectedLanguageID.
                        var language = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == Convert.ToInt32(langID)).FirstOrDefault();
                        AppSession.SelectedLanguageID = language.LanguageID.ToString();
                    }
                    // When the forced-update dialog is shown, startup stops here and the only way
                    // onward is the store.
                    if (!CheckForUpdateAvailable())
                    {
                        // SimulateStartup is async void, so this task completes at its first
                        // await, and the rest runs as a continuation off the UI thread.
                        Task startupWork = new Task(() => { SimulateStartup(); });
                        startupWork.Start();
                    }
                });
            }).Start();
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnDestroy()
        {
            // Releases the speech engine created in OnCreate.
            textToSpeech.Shutdown();
            base.OnDestroy();
        }
        /// <summary>
        /// Returns false when the host is unreachable, so offline launches continue to
        /// SimulateStartup. Only the first AppInfoDetail entry is consulted, and only when it is
        /// active.
        /// </summary>
        bool CheckForUpdateAvailable()
        {
            bool isUpdateAvailable = false;
            if (new InternetAvailability().IsHostReachable())
            {
                Context context = global::Android.App.Application.Context;
                PackageManager manager = context.PackageManager;
                PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
                // The installed VersionName is what the server compares against.
                var appVersion = info.VersionName;
                AppInfo appInformation = uiService.CheckForceUpdate(appVersion, ALNERAService.MobilePlatform.Android.ToString());
                if (appInformation.AppInfoDetail != null && appInformation.AppInfoDetail.Count > 0 && appInformation.AppInfoDetail[0].isActive)
                {
                    isUpdateAvailable = ForceToUpdate(appInformation.AppInfoDetail[0], appVersion, info.PackageName);
                }
            }
            return isUpdateAvailable;
        }

        /// <summary>
        /// Needs both isForceUpdate and a version string that differs in any way. Example: server
        /// "2.1" against installed "2.0" shows the dialog, and so would server "2.0" against
        /// installed "2.1". Returns true only when the non-cancelable dialog is shown.
        /// </summary>
        bool ForceToUpdate(AppInfoDetail appInfo, string existingAppVersion, string packageName)
        {
            bool isUpdateapprequired = false;
            bool isOtherVersion = appInfo.versionNo != existingAppVersion;
            if (appInfo.isForceUpdate)
            {
                if (isOtherVersion)
                {
                    isUpdateapprequired = true;
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                    builder.SetMessage(uiService.GetResourceValue(ALNERAService.EnumResourceLabels.AppUpdateInformation.ToString()));
                    builder.SetCancelable(false);
                    builder.SetPositiveButton("Ok", delegate
                    {
                        GetUpdate(packageName);
                    });
                    builder.Show();
                }
            }
            return isUpdateapprequired;
        }
        /// <summary>
        /// Tries the store app's market link first; if starting it throws, for example because no
        /// app handles that scheme, the catch opens the store's web page instead.
        /// </summary>
        void GetUpdate(string packageName)
        {
            try
            {
                StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + packageName)));
            }
            catch
            {
                StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)));
            }
        }

        async void SimulateStartup()
        {
            // After this await the rest runs on a thread-pool thread, not the UI thread.
            await Task.Delay(500); // Simulate a bit of startup work.

            if (internetAvailability.IsHostReachable())
            {
                RedirectPage();
            }
            else
            {
                checkNetWork();
            }
        }
        private void checkNetWork()
        {
            if (!internetAvailability.IsHostReachable())
            {
                myIntent = new Intent(this, typeof(NetworkActivity));
                // NewTask with ClearTask removes the splash from the back stack, so Back does not
                // return to it.
                myIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                StartActivity(myIntent);
                OverridePendingTransition(Resource.Animation.lefttoright_slide, Resource.Animation.righttoleft_slide);
            }
        }

        private void RedirectPage()
        {
            ValidateTokenAndLoad();
        }

        /// <summary>
        /// Routes the user by stored state: no serial key goes to FussionhuburlActivity; a serial
        /// key without RememberPassword set to "true" goes to LoginActivity. Remembered credentials
        /// are authenticated; on success the session is filled and the landing page opens, and on
        /// failure login opens after an alert.
        /// </summary>
        private void ValidateTokenAndLoad()
        {
            try
            {
                if (App.SerialKey != null && App.SerialKey != string.Empty)
                {
                    // The flag is stored as a string, and any value other than "true" goes to
                    // login.
                    if (App.RememberPassword == "true")
                    {
                        User userToLogin = new User();
                        userToLogin.UserName = App.Username;
                        userToLogin.Password = App.Password;
                        userToLogin.SerialKey = App.SerialKey;
                        userToLogin = uiService.AuthenticateUser(userToLogin);
                        if (userToLogin.IsValid)
                        {
                            AppSession.User = userToLogin;
                            if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                            {
                                // The last chosen language overrides the description language
                                // returned by authentication.
                                AppSession.User.DescLanguageId = Convert.ToInt32(App.LastLoggedInLanguage);
                            }
                            // set launch setting language by default
                            // check of language id is available is session
                            if (AppSession.LaunchLanguageDetail != null)
                            {
                                string langID = "1";
                                if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                                {
                                    langID = App.LastLoggedInLanguage;
                                }
                                var language = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == Convert.ToInt32(langID)).FirstOrDefault();
                                AppSession.SelectedLanguageID = language.LanguageID.ToString();
                            }

                            // The measure request receives a fresh User carrying only name, serial
                            // key and token, and Result blocks until it returns.
                            User user = new User();
                            user.UserName = AppSession.User.UserName;
                            user.SerialKey = AppSession.User.SerialKey;
                            user.Token = AppSession.User.Token;
                            AppSession.User.PreferredSelectedMeasure = service.GetPreferredSelectedMeasure(user).Result.PreferredSelectedMeasure;
                            // Set before the filter data is fetched, so it stays true even when
                            // the filter data is invalid.
                            App.SessionValid = true;
                            FilterData filterData = uiService.GetFilterData(AppSession.User, service.GetResourceValue(ALNERAService.EnumResourceLabels.ScoreCardAll.ToString()));
                            if (filterData.IsValid)
                            {
                                // StoreId and LevelId come from the filter data; other screens
                                // read StoreId from the session user.
                                AppSession.User.StoreId = filterData.HierarchyID;
                                AppSession.User.LevelId = filterData.LevelID;
                                AppSession.User.FilterData = filterData;

                                // Replaces the launch resources loaded in OnResume with resources
                                // for the signed-in user.
                                AppSession.ResourceDetail = uiService.GetResource(AppSession.User);

                                // A pending assistant request is mapped through GetMenuValue to
                                // the landing page for that menu; otherwise an empty string is
                                // passed.
                                if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem))
                                {
                                    uiService.NavigateToLandingPage(global::Android.App.Application.Context, this, GetMenuValue(App.GoogleAssitantMenuItem));
                                    OverridePendingTransition(Resource.Animation.lefttoright_slide, Resource.Animation.righttoleft_slide);
                                }
                                else
                                {
                                    uiService.NavigateToLandingPage(global::Android.App.Application.Context, this, string.Empty);
                                    OverridePendingTransition(Resource.Animation.lefttoright_slide, Resource.Animation.righttoleft_slide);
                                }
                            }
                            else
                            {
                                alertService.ShowAlert(filterData.Message, this);
                            }
                        }
                        else
                        {
                            alertService.ShowAlert(userToLogin.Message, this);
                            myIntent = new Intent(this, typeof(LoginActivity));
                            myIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                            StartActivity(myIntent);
                            OverridePendingTransition(Resource.Animation.lefttoright_slide, Resource.Animation.righttoleft_slide);
                            // The notice is spoken and the request is cleared, so a later launch
                            // does not handle it again.
                            if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem))
                            {
                                VoiceResponse = "You have not yet logged-in in ALNERA Traffic Count";
                                speak(VoiceResponse);
                                App.GoogleAssitantMenuItem = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        myIntent = new Intent(this, typeof(LoginActivity));
                        myIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                        StartActivity(myIntent);
                        OverridePendingTransition(Resource.Animation.lefttoright_slide, Resource.Animation.righttoleft_slide);
                        if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem))
                        {
                            VoiceResponse = "You have not yet logged-in in ALNERA Traffic Count";
                            speak(VoiceResponse);
                            App.GoogleAssitantMenuItem = string.Empty;
                        }
                    }

                }
                else
                {
                    myIntent = new Intent(this, typeof(FussionhuburlActivity));
                    myIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                    StartActivity(myIntent);
                    OverridePendingTransition(Resource.Animation.lefttoright_slide, Resource.Animation.righttoleft_slide);
                    if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem))
                    {
                        VoiceResponse = "You have not yet logged-in in ALNERA Traffic Count";
                        speak(VoiceResponse);
                        App.GoogleAssitantMenuItem = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // This method runs off the UI thread after SimulateStartup's await, so the alert
                // is posted to the UI thread.
                RunOnUiThread(() => alertService.ShowAlert(ex.Message, this));
            }
        }
        /// <summary>
        /// Fetches the menus again and matches MenuName exactly; with no match, the result is null.
        /// </summary>
        private string GetMenuValue(string text)
        {
            MenuDetails menuDetails = new MenuDetails();
            menuDetails = uiService.GetMenus(AppSession.User);
            return menuDetails.Menus.Where(x => x.MenuName == text).Select(x => x.MenuValue).FirstOrDefault();
        }
    }
}
