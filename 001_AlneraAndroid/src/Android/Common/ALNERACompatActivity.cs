/*
 * Base activity for the app's signed-in screens. On create it starts a text-to-speech engine and
 * routes a Google Assistant search intent to a stats page. When a session user exists it also
 * loads the drawer layout, restores the saved store and level, and fills the navigation menu.
 * Derived screens call LoadFilterControlDetails or LoadFilterControlOccDetails to wire a store
 * filter: one row per hierarchy level, a picker of that level's stores, and a Done button. Done
 * writes the choice to AppSession.User and shared preferences, then narrows the deeper levels. The
 * remaining helpers handle logout, service change, update prompts, and redirects to the login,
 * configuration or network screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res ;
using Android.Net;
using Android.OS;
using Android.Speech.Tts;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using ALNERA.Services;
using ALNERA.Services.Common;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;

namespace ALNERA.Android.Common
{
    /// <summary>
    /// Portrait-only activity. The intent filter lets the Assistant search action launch it, and
    /// the metadata points the platform at the searchable configuration resource.
    /// </summary>
    [Activity(Label = "Alnera Traffic Count", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(new[] { "com.google.android.gms.actions.SEARCH_ACTION" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [MetaData("android.app.searchable", Resource = "@xml/searchable")]

    public class ALNERACompatActivity : AppCompatActivity, TextToSpeech.IOnInitListener
    {
        #region Private Variables     
        // Service
        private IUIService service;
        // Menu Navigator
        private DrawerLayout drawerLayout;
        // Drawer list whose items are rebuilt from the menu service by LoadMenuDetails and
        // LoadMenuFromAppSession.
        private NavigationView navigationView;

        // filter & picker
        private LinearLayout pickerContainerView;
        private LinearLayout filterContainerView;
        private Button pickerDone;
        private Button pickerCancel;
        private Button filterButton;
        // Level list showing one row per hierarchy level. Its adapter is built in LoadStores or
        // LoadStoresOcc.
        RecyclerView mRecyclerView;
        // Picker list of the stores in one level. It gets a new adapter each time a level row is
        // tapped.
        RecyclerView mPickerRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        // Row adapter over dictionary. It is refreshed after Done so renamed rows redraw.
        StoreSelectionAdapter mAdapter;
        // Picker adapter for the level row currently open. PickerDoneButtonPressed and
        // LoadStoreDetails read its SelectedItem.
        PickerModelAdapterStore mPickerAdapter;
        // Stores under the current selection. It starts as the stores under the initial store and
        // is replaced after each Done; it is used to resolve display names and the picker's start
        // index.
        StoreDetails filteredStoreDetails;
        // Distinct level IDs in the order they first appear in the full store list. A row position
        // in the level list indexes into this list.
        List<int> storeLevels;
        private StoreModel SelectedStore { get; set; }
        // Chosen store per row, keyed by row position as a string ("0", "1", ...). Keys are
        // contiguous from 0 because LoadStores adds them in sequence, and PickerDoneButtonPressed
        // relies on that when it walks them.
        public Dictionary<string, StoreModel> dictionary;// master table
        // Stores offered by the picker for each level, keyed by level ID as a string. It starts
        // with every store of that level and is narrowed as parent levels are chosen.
        Dictionary<string, List<StoreModel>> filteredDictionary;  // child table
        // Hierarchy ID used when no real store is selected. Name lookups treat it as the top,
        // whose display name comes from RequestCallback.Client.
        private const int defaultHierarchyID = 1;

        // Row position whose picker is open. It is set by OnItemClick and read by
        // PickerDoneButtonPressed.
        private int pickerSelection;
        private TextView locationFooterValue;
        private TextView dayFooterValue;

        // Must match the action in the IntentFilter attribute so Assistant launches are recognised
        // in OnCreate and handleVoiceSearch.
        const string ACTION_VOICE_SEARCH = "com.google.android.gms.actions.SEARCH_ACTION";
        // Text last queued for speech. OnInit speaks it again once the engine finishes starting,
        // so messages set before initialisation are still heard.
        private string VoiceResponse;
        // Engine created in OnCreate and shut down in OnDestroy.
        public TextToSpeech textToSpeech;
        private Java.Util.Locale lang;
        private string intentAction;
        IInternetAvailability internetAvailability;
        #endregion
        IIPSOSService mainservice;

        // Refreshed from the launching intent's "query" extra on every resume and pause. It is
        // null when the extra is absent.
        public String queryString;

        // Creates the service objects at construction, so they exist before OnCreate and before
        // any redirect helper uses them.
        public ALNERACompatActivity()
        {
            service = new UIService(); // get the object of IPSOSservice            
            internetAvailability = new InternetAvailability(); // get the object of Internet availability
            mainservice = new ALNERAService(); // get the object of IPSOSservice
        }

        #region Activity Overriden Method
        // Order matters: text-to-speech first, then the Assistant check, then layout set-up. The
        // drawer, toolbar and store state are built only when AppSession.User is set; otherwise
        // the activity shows no content view.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
                                   
            // The activity is its own init listener, so OnInit runs once the named engine has
            // started. Speech rate 0.75 is slower than the normal rate of 1.0.
            textToSpeech = new TextToSpeech(this, this, "com.google.android.tts");
            lang = Java.Util.Locale.Default;
            textToSpeech.SetLanguage(lang);
            textToSpeech.SetPitch(1f);
            textToSpeech.SetSpeechRate(0.75f);

            // Action and data of the launching intent are only logged to the console here.
            intentAction = Intent?.Action;
            global::Android.Net.Uri data = Intent?.Data;
            System.Console.WriteLine("ALNERACompatActivity DATAIntent" + intentAction);
            System.Console.WriteLine("ALNERACompatActivity Data: " + data);

            //Voice with Google Assistant
            intentAction = Intent?.Action;
            global::Android.Net.Uri datavoiceSearch = Intent?.Data;
            System.Console.WriteLine("DATA" + intentAction);
            System.Console.WriteLine(datavoiceSearch);

            // An Assistant launch is routed before the session check. handleVoiceSearch makes its
            // own user and token check and may finish this activity.
            if (intentAction!= null && intentAction == ACTION_VOICE_SEARCH)
            {
                handleVoiceSearch(Intent);
             
            }

            // Screen title (we don't want the title)
            if (AppSession.User != null)
            {
                // Title is blanked because the toolbar shows the chosen menu value in tvMenuValue
                // instead.
                this.Title = String.Empty;
                this.SetContentView(Resource.Layout.MainCompat);
                try
                {
                    drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                    navigationView = FindViewById<NavigationView>(Resource.Id.nvView);
                    var layoutToolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

                    // The toolbar label shows the menu last chosen, when one is recorded.
                    if (!string.IsNullOrEmpty(App.SelectedMenuValue))
                    {
                        var tvMenuValue = (TextView)layoutToolbar.FindViewById(Resource.Id.tvMenuValue);
                        tvMenuValue.Text = App.SelectedMenuValue;
                    }

                    // The home button shows the hamburger icon, and OnOptionsItemSelected opens
                    // the drawer when the home button is pressed.
                    SetSupportActionBar(layoutToolbar);
                    SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.hamburger);
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                    // PickerDoneButtonPressed saves StoreId and LevelId here, and logout blanks
                    // them. Saved values are used only when both keys exist and are non-empty. For
                    // example, after logout both are "", so Length is 0 and the server filter data
                    // is used instead. A non-numeric value makes Convert.ToInt32 throw, and the
                    // catch below shows it as an alert.
                    ISharedPreferences preferences = GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
                    var storePrederenceID = preferences.GetString("StoreId", null);
                    var levelPreferenceLevelID = preferences.GetString("LevelId", null);
                    // Filter data is fetched with an empty label on every create, even when saved
                    // preferences end up supplying the store.
                    var filterData = service.GetFilterData(AppSession.User, "");

                    // A missing key and an empty key both fall back to the server's default
                    // hierarchy and level.
                    if (levelPreferenceLevelID != null && storePrederenceID != null)
                    {
                        if (levelPreferenceLevelID.Length > 0 && storePrederenceID.Length > 0)
                        {
                            AppSession.User.StoreId = Convert.ToInt32(storePrederenceID);
                            AppSession.User.LevelId = Convert.ToInt32(levelPreferenceLevelID);
                        }

                        else
                        {
                            AppSession.User.StoreId = filterData.HierarchyID;
                            AppSession.User.LevelId = filterData.LevelID;
                        }
                    }
                    else
                    {
                        AppSession.User.StoreId = filterData.HierarchyID;
                        AppSession.User.LevelId = filterData.LevelID;
                    }

                    // Drawer selections go to NavigationView_NavigationItemSelected, which opens
                    // the matching landing page.
                    navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;

                    navigationView.BringToFront();
                    // ARGB hex value whose leading byte 0x33 makes the drawer background mostly
                    // transparent.
                    navigationView.SetBackgroundColor(global::Android.Graphics.Color.ParseColor("#331F497D"));

                    Handler mHandler = new Handler();
                    var mRunnable = new Java.Lang.Runnable(() =>
                    {
                        mHandler.PostDelayed(()=> CheckSerialKey(), 1000);
                    });
                    // LoadPreferredNameInSession reads AppSession.User.StoreId, so it has to run
                    // after the store is restored above.
                    LoadMenuDetails();
                    LoadPreferredNameInSession();
                    LoadRequestACallbackInSession();
                }
                catch (Exception ex)
                {
                    // Any failure during set-up is shown to the user as an alert rather than
                    // crashing the activity.
                    new AlertService().ShowAlert(ex.Message, this);
                }
            }
        }

        // Releases the speech engine's resources before the activity is destroyed.
        protected override void OnDestroy()
        {
            textToSpeech.Shutdown();
            base.OnDestroy();
        }

        // GetStringExtra returns null when the launching intent has no "query" extra.
        protected override void OnResume()
        {
            queryString = Intent.GetStringExtra("query");
          
            Task.Delay(300);
            base.OnResume(); 
        }

        protected override void OnPause()
        {
            queryString = Intent.GetStringExtra("query");
          
            Task.Delay(300);
            base.OnPause(); 
        }

        // Matches the spoken phrase case-insensitively by substring, and "today" is tested first.
        // For example, "show today's numbers" selects TODAYSSTATS, and a phrase containing both
        // words also goes to today. A phrase matching neither word closes the task.
        private void handleVoiceSearch(Intent intent)
        {
            if (intent != null && ACTION_VOICE_SEARCH == intent.Action)
            {
                // The phrase Assistant passes in the "query" extra.
                string query = intent.GetStringExtra("query");
                // query is a phrase
                if (query.ToLower() == "today's traffic" || query.ToLower() == "today's traffic count" || query.ToLower() == "today" || query.ToLower().Contains("today"))
                {
                    // Menu name that GetMenuValue maps to the MenuValue NavigateToLandingPage
                    // expects.
                    App.GoogleAssitantMenuItem = "TODAYSSTATS";
                    // A session with a token opens the page directly. Without one the splash
                    // screen restarts the sign-in flow.
                    if (AppSession.User != null && !string.IsNullOrEmpty(AppSession.User.Token))
                    {

                        service.NavigateToLandingPage(global::Android.App.Application.Context, this, GetMenuValue(App.GoogleAssitantMenuItem));
                        try
                        {
                            // Finds the opened page among the enabled menus by
                            // App.selectedMenuItem, which GetMenuValue just set, so the drawer can
                            // mark it. Errors in this block are ignored by the empty catch.
                            int menuIndex = -1;
                            if (App.AppMenuDetails != null)
                            {
                                var list = App.AppMenuDetails.Menus.Where(arg => arg.IsEnabled).ToList();
                                MenuModel foundItem = list.Where(arg => arg.MenuValue == App.selectedMenuItem).FirstOrDefault();

                                menuIndex = list.IndexOf(foundItem);
                            }

                            navigationView.Menu.GetItem(menuIndex).SetChecked(true);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        this.Finish();
                        // ClearTop, NewTask and ClearTask start the splash screen in a fresh task
                        // with earlier activities removed, so Back cannot return here.
                        var intent1 = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.SplashscreenActivity));
                        intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        StartActivity(intent1);
                        return;
                    }

                }
                else if (query.ToLower() == "yesterday's traffic" || query.ToLower() == "yesterday's traffic count" || query.ToLower() == "yesterday" || query.ToLower().Contains("yesterday"))
                {
                    // Same flow as the today branch, but for the previous day's stats menu.
                    App.GoogleAssitantMenuItem = "YESTERDAYSSTATS";
                    if (AppSession.User != null && !string.IsNullOrEmpty(AppSession.User.Token))
                    {
                        service.NavigateToLandingPage(global::Android.App.Application.Context, this, GetMenuValue(App.GoogleAssitantMenuItem));
                        try
                        {
                            int menuIndex = -1;
                            if (App.AppMenuDetails != null)
                            {
                                var list = App.AppMenuDetails.Menus.Where(arg => arg.IsEnabled).ToList();
                                MenuModel foundItem = list.Where(arg => arg.MenuValue == App.selectedMenuItem).FirstOrDefault();

                                menuIndex = list.IndexOf(foundItem);
                            }
                            navigationView.Menu.GetItem(menuIndex).SetChecked(true);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        this.Finish();
                        var intent1 = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.SplashscreenActivity));
                        intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        StartActivity(intent1);
                        return;
                    }
               
      
                }

                else
                {
                    // Clearing the Assistant menu item stops later redirects from opening a stats
                    // page. FinishAffinity closes this activity and those below it in the task.
                    App.GoogleAssitantMenuItem = string.Empty;
                    this.FinishAffinity();
                    //handled voice search
                }

            }
        }

        /// <summary>
        /// This method is used only when message is received in google assistant.
        /// Once Serial Key and Login is success, then next page will be redirected accordingly with last filtered data.
        /// </summary>
        /// <param name="className"></param>
        private void LoadSplashClass(String className)
        {
            // Only these two class names start anything; any other name does nothing.
            if (className == "LoginActivity")
            {
                var intent1 = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.LoginActivity));
                intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent1);
            }
            else if (className == "FussionhuburlActivity")
            {
                var intent1 = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.FussionhuburlActivity));
                intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent1);
            }
            
        }
       
        // Returns true only when a blocking update dialog was shown. No prompt happens when the
        // host is unreachable or the server returns no active entry.
        private bool CheckForUpdateAvailable()
        {
            var isForceToUpdate = false;
            var checker = new InternetAvailability();
            // Version is checked only when the host answers, so an offline start never prompts.
            if (checker.IsHostReachable())
            {
                var context = global::Android.App.Application.Context;
                PackageManager manager = context.PackageManager;
                PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
                // VersionName is the user-visible version string of the installed package.
                var appVersion = info.VersionName;

                var appInfo = service.CheckForceUpdate(appVersion, ALNERAService.MobilePlatform.Android.ToString());
                // Only the first detail entry is considered, and only when the server marks it
                // active.
                if (appInfo.AppInfoDetail != null && appInfo.AppInfoDetail.Count > 0 && appInfo.AppInfoDetail[0].isActive)
                {
                    isForceToUpdate = ForceToUpdate(appInfo.AppInfoDetail[0], appVersion, info.PackageName);

                }
            }
            return isForceToUpdate;
        }

        // Any difference in the version string counts, not only an older version. For example,
        // installed "2.1" against server "2.0" still prompts. Nothing is shown unless
        // isForceUpdate is set.
        private bool ForceToUpdate(AppInfoDetail appInfo, string existingAppVersion, string packageName)
        {
            var isForceToUpdate = false;
            bool isOtherVersion = appInfo.versionNo != existingAppVersion;

            if (appInfo.isForceUpdate)
            {
                if (isOtherVersion)
                {
                    isForceToUpdate = true;
                    global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
                    builder.SetMessage(service.GetResourceValue(ALNERAService.EnumResourceLabels.strForceAppVersionUpdateMsg.ToString()));
                    // Not cancelable, so the dialog can only be left through Ok, which opens the
                    // store listing.
                    builder.SetCancelable(false);
                    builder.SetPositiveButton("Ok", delegate
                    {
                        GetUpdate(packageName);
                    });
                    builder.Show();
                }
            }
            return isForceToUpdate;
        }
        // Opens the store listing for this package.
        private void GetUpdate(string packageName)
        {
            try
            {
                // The market scheme opens the installed store app.
                StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + packageName)));
            }
            catch
            {
                // When no app handles the market link, StartActivity throws and the web listing is
                // opened instead.
                StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)));
            }
        }

        // Waits 500 ms, then runs the sign-in redirect when the host is reachable, or shows the
        // network screen when it is not.
        async void SimulateStartup()
        {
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

        // Reachability is checked again, so the network screen opens only if the host is still
        // unreachable.
        private void checkNetWork()
        {
            if (!internetAvailability.IsHostReachable())
            {
                var intent1 = new Intent(this, typeof(ALNERA.Android.Activities.NetworkActivity));
                intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent1);
            }               
        }

        // Single entry point for the sign-in redirect.
        private void RedirectPage()
        {
            ValidateTokenAndLoad();
        }

        /// <summary>
        /// Check on boarding
        /// </summary>
        private void ValidateTokenAndLoad()
        {
            // Decides where to go. Without a serial key it opens the configuration screen. With a
            // key and remembered password it signs in with the stored credentials. Otherwise it
            // opens login. When an Assistant request is pending and sign-in does not complete, a
            // spoken message explains it. All exceptions are swallowed, so a failure leaves the
            // user on this screen.
            try
            {
                // The serial key identifies the service to connect to. Without it the user must
                // configure one first.
                if ((App.SerialKey != null) && (App.SerialKey != string.Empty))
                { // on boarding condition.

                    // RememberPassword is stored as the string "true", not a bool.
                    if (App.RememberPassword == "true")
                    {
                        var userToLogin = new User();
                        userToLogin.UserName = App.Username;
                        userToLogin.Password = App.Password;
                        userToLogin.SerialKey = App.SerialKey;

                        // Re-authenticates silently with the credentials saved at the last login.
                        var user = service.AuthenticateUser(userToLogin);
                        if (user.IsValid)
                        {
                            AppSession.User = user;
                            // Restores the last UI language. Language 1 is the default used when
                            // none was saved.
                            if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                            {
                                AppSession.User.DescLanguageId = Convert.ToInt32(App.LastLoggedInLanguage);
                            }
                            if (AppSession.LaunchLanguageDetail != null)
                            {
                                string langID = "1";
                                if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                                {
                                    langID = App.LastLoggedInLanguage;
                                }

                                // Picks the launch-language entry for the resolved ID and stores
                                // it as a string in the session.
                                LaunchAppLanguageCode selectLanguageDetails = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == Convert.ToInt32(langID)).FirstOrDefault();
                                AppSession.SelectedLanguageID = selectLanguageDetails.LanguageID.ToString();
                            }                                
                            var userDetail = new User();
                            userDetail.UserName = AppSession.User.UserName;
                            userDetail.SerialKey = AppSession.User.SerialKey;
                            userDetail.Token = AppSession.User.Token;
                            // Result blocks this thread until the preferred-measure call finishes.
                            User preferedSelectedMeasureModel = mainservice.GetPreferredSelectedMeasure(userDetail).Result;
                            AppSession.User.PreferredSelectedMeasure = preferedSelectedMeasureModel.PreferredSelectedMeasure;

                            // Session is marked valid before the filter data is loaded. Filter
                            // data is fetched with the localized "all stores" label.
                            App.SessionValid = true;                           
                            // Filter data supplies the user's default hierarchy and level, which
                            // replace any store chosen earlier.
                            var filterData = service.GetFilterData(AppSession.User, service.GetResourceValue(ALNERAService.EnumResourceLabels.strAllStores.ToString()));

                            if (filterData.IsValid)
                            {
                                AppSession.User.StoreId = filterData.HierarchyID;
                                AppSession.User.LevelId = filterData.LevelID;
                                AppSession.User.FilterData = filterData;
                                AppSession.ResourceDetail = service.GetResource(AppSession.User);

                                // A pending Assistant request opens its stats page. Otherwise the
                                // default landing page opens.
                                if (!(string.IsNullOrEmpty(App.GoogleAssitantMenuItem)))
                                {
                                    service.NavigateToLandingPage(global::Android.App.Application.Context, this, GetMenuValue(App.GoogleAssitantMenuItem));
                                    this.OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
                                }
                                else
                                {
                                    service.NavigateToLandingPage(global::Android.App.Application.Context, this, "");
                                    this.OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
                                }
                            }
                            else
                            {
                                new AlertService().ShowAlert(filterData.Message, this);
                            }
                        }
                        else
                        {
                            // Alert failed error
                            new AlertService().ShowAlert(user.Message, this);
                            // Failed sign-in shows the server message and starts login in a fresh
                            // task.
                            var intent1 = new Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.LoginActivity));
                            intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            StartActivity(intent1);
                            this.OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);

                            // The spoken reply is given once, and the Assistant request is dropped
                            // so it is not replayed after the next login.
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

                        // No remembered password, so the user signs in manually on the login
                        // screen.
                        var intent1 = new Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.LoginActivity));
                        intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        StartActivity(intent1);
                        // Moves to Login Activity
                        this.OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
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
                    // Moves to Congirguration Screen
                    var intent1 = new Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.FussionhuburlActivity));
                    // Fresh task for the configuration screen, with no way back here.
                    intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent1);
                    // Moves to Congirguration Screen
                    this.OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
                    // Same one-time spoken reply when a voice request arrives before any service
                    // is configured.
                    if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem))
                    {
                        VoiceResponse = "You have not yet logged-in in ALNERA Traffic Count";
                        speak(VoiceResponse);
                        App.GoogleAssitantMenuItem = string.Empty;
                    }
                }

            }
            catch (Exception)
            {
                // Swallow exception
            }
        }

        // Queues speech for the given text through the shared engine.
        public void speak(String wordsToSay)
        {
            // Flush drops anything still queued, so only the latest message is heard.
            textToSpeech.Speak(wordsToSay, QueueMode.Flush, null);
        }

        // Called once the engine starts.
        void TextToSpeech.IOnInitListener.OnInit(OperationResult status)
        {
            // On failure the default locale is tried.
            if (status == OperationResult.Error)
            {
                textToSpeech.SetLanguage(Java.Util.Locale.Default);
            }

            // On success the chosen locale is applied and any pending VoiceResponse is spoken.
            if (status == OperationResult.Success)
            {
                textToSpeech.SetLanguage(lang);
                speak(VoiceResponse);
            }
        }

        // Fetches the menus from the service on every call and maps a menu name to its MenuValue.
        // For example, "TODAYSSTATS" yields that menu's value. The result is also stored in
        // App.selectedMenuItem, and it is null when no menu has that name.
        private string GetMenuValue(String text)
        {
            MenuDetails menuDetails = new MenuDetails();
            menuDetails = service.GetMenus(AppSession.User);
            // First match wins if several menus share a name.
            App.selectedMenuItem = menuDetails.Menus.Where(x => x.MenuName == text).Select(x => x.MenuValue).FirstOrDefault();
            return App.selectedMenuItem;
        }

        // Closes both overlay panels when the main content is tapped.
        private void HideFilterandPickerView()
        {
            filterContainerView.Visibility = ViewStates.Gone;
            pickerContainerView.Visibility = ViewStates.Gone;
        }

        // Runs after Done with the resolved store. It reloads the stores under that store and
        // narrows the picker lists of every deeper level.
        public virtual void LoadStoreDetails(StoreModel storeModel)
        {
            SelectedStore = storeModel;

            var selectedLocationName = mPickerAdapter.SelectedItem.hierarchyName;
            if (mPickerAdapter.SelectedItem.hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString()))
            {
                if (SelectedStore.hierarchyID == defaultHierarchyID)
                {
                    if (AppSession.RequestCallback != null)
                    {
                        selectedLocationName = AppSession.RequestCallback.Client;
                    }
                }
                else
                {
                    var storemodel = filteredStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                    if (storemodel != null)
                    {
                        selectedLocationName = storemodel.hierarchyName;
                    }
                }
            }

            // Stores under the chosen hierarchy. These become the source for deeper picker lists
            // and later name lookups.
            filteredStoreDetails = service.GetHierarchyStores(AppSession.User, storeModel.hierarchyID);

            service.ValidateObject(filteredStoreDetails, this);

            // Only levels with a larger ID than the chosen store's level are replaced. For
            // example, with levels [1,2,3] and a level-1 choice, the lists for 2 and 3 become that
            // store's children and level 1 keeps its full list.
            foreach (var level in storeLevels)
            {
                var levelList = new List<StoreModel>();
                if (SelectedStore.levelID < level)
                {
                    levelList = filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                    filteredDictionary[level.ToString()] = levelList;
                }
            }
        }


        // Sets the start-up picker lists from the first store in the user's chain. Its own level
        // lists every store in the tree, and the other levels list what the service returns under
        // it. A null parent leaves the lists LoadStores built.
        private void UpdateStoreInitial(StoreModel parentModel)
        {
            if (parentModel != null)
            {
                var filteredList = service.GetHierarchyStores(AppSession.User, parentModel.hierarchyID);
                // Hierarchy ID 0 requests the whole store tree.
                var mainList = service.GetHierarchyStores(AppSession.User, 0);

                foreach (var level in storeLevels)
                {
                    var levelList = new List<StoreModel>();

                    // The parent's own level keeps the full list so a sibling store can still be
                    // chosen.
                    if (level == parentModel.levelID)
                    {
                        levelList = mainList.Stores.Where(row => row.levelID == level).ToList();
                    }
                    else
                    {
                        levelList = filteredList.Stores.Where(row => row.levelID == level).ToList();
                    }

                    filteredDictionary[level.ToString()] = levelList;
                }
            }
        }


        // Binds the filter views from the child activity's layout, resets the selection maps, and
        // then loads the stores. On the UI thread RunOnUiThread runs the lambda immediately, so
        // the maps and views exist before LoadStores uses them.
        public virtual void LoadFilterControlDetails(global::Android.App.Activity childActivity)
        {

            // The layout of childActivity must contain every view ID looked up here.
            RunOnUiThread(() =>
            {
                var container = childActivity.FindViewById(Resource.Id.ActivityInclude);
                container.Click += delegate (object sender, EventArgs e)
                {
                    HideFilterandPickerView();
                };

                filteredStoreDetails = new StoreDetails();
                // Fresh maps are required because LoadStores adds keys with Add, which throws on a
                // key that already exists.
                dictionary = new Dictionary<string, StoreModel>();
                filteredDictionary = new Dictionary<string, List<StoreModel>>();
                mRecyclerView = childActivity.FindViewById<RecyclerView>(Resource.Id.recyclerView);
                mPickerRecyclerView = childActivity.FindViewById<RecyclerView>(Resource.Id.recyclerViewPicker);
                pickerContainerView = childActivity.FindViewById<LinearLayout>(Resource.Id.PickerContainer);
                filterContainerView = childActivity.FindViewById<LinearLayout>(Resource.Id.FilterContainer);
                pickerDone = childActivity.FindViewById<Button>(Resource.Id.btnDone);
                filterButton = childActivity.FindViewById<Button>(Resource.Id.btnFilter);
                pickerCancel = childActivity.FindViewById<Button>(Resource.Id.btnCancel);
                locationFooterValue = childActivity.FindViewById<TextView>(Resource.Id.tvLocationFooterValue);
                dayFooterValue = childActivity.FindViewById<TextView>(Resource.Id.tvDayFooterValue);
                mLayoutManager = new LinearLayoutManager(this);
                filterContainerView.Visibility = ViewStates.Gone;
                // Footer date in day, abbreviated month, two-digit year form, taken when the
                // filter is set up.
                dayFooterValue.Text = DateTime.Now.ToString("dd-MMM-yy");
                mRecyclerView.SetLayoutManager(mLayoutManager);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));

                filterButton.Click += delegate (object sender, EventArgs e)
                {
                    PopupFilter();
                };

                pickerCancel.Click += delegate (object sender, EventArgs e)
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                // Failures while applying a pick are ignored. In that case the picker panel stays
                // open.
                pickerDone.Click += delegate (object sender, EventArgs e)
                {
                    try
                    {
                        PickerDoneButtonPressed();
                        pickerContainerView.Visibility = ViewStates.Gone;
                    }
                    catch (Exception)
                    {
                    }

                };
            });

            // A non-zero LevelId means a store was restored or picked. Zero falls back to the
            // server's default filter.
            if (AppSession.User.LevelId != 0)
            {
                LoadStores(AppSession.User.StoreId, AppSession.User.LevelId);
            }
            else
            {
                LoadStores(AppSession.User.FilterData.HierarchyID, AppSession.User.FilterData.LevelID);
            }
        }

        // Applies the picked store. A placeholder pick ("no stores found") is replaced by the
        // nearest real choice in the rows above, or by the default hierarchy. The result is saved
        // to the session and preferences, rows below are reset to the placeholder, and the deeper
        // lists are narrowed.
        private void PickerDoneButtonPressed()
        {
            try
            {
                var selectedLocationName = mPickerAdapter.SelectedItem.hierarchyName;
                StoreModel storeModel = mPickerAdapter.SelectedItem;
                // The placeholder is detected by comparing against the localized label text.
                if (mPickerAdapter.SelectedItem.hierarchyName == service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString()))
                {
                    // Search starts from the row above the one being edited.
                    var selectedItem = pickerSelection - 1;
                    if (dictionary.ContainsKey(Convert.ToString(selectedItem)))
                    {
                        var initialPosition = selectedItem;
                        bool isHierarchyExist = false;
                        // Walks upward to row 0. For example, if row 2 is picked as a placeholder
                        // and row 1 holds "North", North's hierarchy ID and name are used. If rows
                        // 1 and 0 are both placeholders, the default ID 1 is used.
                        for (int i = initialPosition; i >= 0; i--)
                        {
                            if (dictionary[i.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString()))
                            {
                                isHierarchyExist = true;
                                storeModel.hierarchyID = dictionary[i.ToString()].hierarchyID;
                                selectedLocationName = dictionary[i.ToString()].hierarchyName;
                                // Setting i to -1 ends the loop at the first real selection found.
                                i = -1;
                            }
                        }

                        // No real selection above, so the default top hierarchy is used.
                        if (!isHierarchyExist)
                        {
                            storeModel.hierarchyID = defaultHierarchyID;
                        }
                    }
                    else
                    {
                        // Row 0 has no row above it, so it always falls back to the default.
                        storeModel.hierarchyID = defaultHierarchyID;
                    }
                }

                // The level stays the one of the picked item even when its hierarchy ID was
                // replaced above.
                AppSession.User.StoreId = storeModel.hierarchyID;
                AppSession.User.LevelId = storeModel.levelID;

                // These keys are read back in OnCreate on the next start. Commit writes
                // synchronously.
                ISharedPreferences preferences = GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
                preferences.Edit().PutString("StoreId", storeModel.hierarchyID.ToString()).Commit();
                preferences.Edit().PutString("LevelId", storeModel.levelID.ToString()).Commit();
                // Preferred names depend on the new StoreId, so they are reloaded after the
                // session is updated.
                LoadPreferredNameInSession();
                locationFooterValue.Text = selectedLocationName;
                var key = pickerSelection.ToString();

                // A row that already has a choice is replaced. Rows below it are renamed to the
                // placeholder so earlier deeper choices do not survive. For example, with 4 rows
                // and a pick on row 1, rows 2 and 3 show the placeholder.
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = mPickerAdapter.SelectedItem;

                    // Loop bound uses Count, which works because keys run contiguously from 0.
                    for (int i = pickerSelection + 1; i < dictionary.Count; i++)
                    {
                        dictionary[i.ToString()].hierarchyName = service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString());
                    }
                }
                else
                {
                    // A row with no choice yet gets its first entry.
                    dictionary.Add(key, mPickerAdapter.SelectedItem);
                }
                // Narrows deeper levels, then redraws the level rows with the new names.
                LoadStoreDetails(storeModel);
                mAdapter.NotifyDataSetChanged();
            }
            catch
            {
            }
        }

        // Toggles the filter panel and always closes the picker.
        private void PopupFilter()
        {
            pickerContainerView.Visibility = ViewStates.Gone;

            if (filterContainerView.Visibility == ViewStates.Visible)
            {
                filterContainerView.Visibility = ViewStates.Gone;
            }
            else
            {
                filterContainerView.Visibility = ViewStates.Visible;
            }
        }

        // Loads three views of the hierarchy: the whole tree (ID 0), the stores under storeID, and
        // the user's chain for storeID. From these it sets the footer name, builds the per-level
        // picker lists and the per-row choices, and attaches the row adapter.
        private void LoadStores(int storeID, int levelID)
        {
            // The first two calls return store lists; the third returns the user's selected store
            // at each level.
            StoreDetails mainStoreDetails = service.GetHierarchyStores(AppSession.User, 0);
            StoreDetails initialStoreDetails = service.GetHierarchyStores(AppSession.User, storeID);
            StoreDetails selectedStoreDetails = service.GetHierarchyUserStore(AppSession.User, storeID);


            service.ValidateObject(mainStoreDetails, this);
            service.ValidateObject(selectedStoreDetails, this);

            // Initial selection is the chain entry at the requested level.
            var setStore = selectedStoreDetails.Stores.Where(arg1 => arg1.levelID == levelID).FirstOrDefault();
            RunOnUiThread(() =>
            {
                // A single-entry chain is used whatever its level. An empty chain shows the
                // callback client name instead.
                if (selectedStoreDetails.Stores.Count == 1)
                {
                    setStore = selectedStoreDetails.Stores.FirstOrDefault();
                }
                else if (selectedStoreDetails.Stores.Count == 0 && AppSession.RequestCallback != null)
                {
                    locationFooterValue.Text = AppSession.RequestCallback.Client;
                    AppSession.User.hiearachyName = AppSession.RequestCallback.Client;

                }

                // The footer shows the store's name unless it is the placeholder. In that case it
                // uses the client name for the default hierarchy, or looks the ID up among the
                // stores under storeID.
                if (setStore != null)
                {
                    SelectedStore = setStore;
                    if (SelectedStore.hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString()))
                    {
                        locationFooterValue.Text = SelectedStore.hierarchyName;
                        AppSession.User.hiearachyName = SelectedStore.hierarchyName;
                    }
                    else
                    {

                        // The default hierarchy's display name comes from the request-callback
                        // data, when it has been loaded.
                        if (SelectedStore.hierarchyID == defaultHierarchyID)
                        {
                            if (AppSession.RequestCallback != null)
                            {
                                locationFooterValue.Text = AppSession.RequestCallback.Client;
                                AppSession.User.hiearachyName = AppSession.RequestCallback.Client;
                            }
                        }
                        else
                        {
                            // Other IDs are resolved among the stores under the starting store.
                            var storemodel = initialStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                            if (storemodel != null)
                            {
                                locationFooterValue.Text = storemodel.hierarchyName;
                                AppSession.User.hiearachyName = storemodel.hierarchyName;
                            }
                        }
                    }
                }

            });
            // deduce levels
            storeLevels = mainStoreDetails.Stores.Select(row => row.levelID).Distinct().ToList();

            // Build dictionary
            foreach (var level in storeLevels)
            {
                var levelList = new List<StoreModel>();
                levelList = mainStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                // Add throws on a duplicate level key, which is why the map must be freshly
                // created before this runs.
                filteredDictionary.Add(level.ToString(), levelList);
            }

            // Later name lookups start from the stores under the starting store.
            filteredStoreDetails = initialStoreDetails;

            int i = 0;
            var tempLevelID = AppSession.User.FilterData.LevelID;
            if (AppSession.User.LevelId != 0)
            {
                tempLevelID = AppSession.User.LevelId;
            }
            foreach (StoreModel model in selectedStoreDetails.Stores)
            {
                // Row i gets the i-th store of the user's chain, so row order follows chain order.
                dictionary.Add(i.ToString(), model);
                i++;
            }

            // Narrows the lists under the first store of the chain. With an empty chain the full
            // lists stay.
            UpdateStoreInitial(selectedStoreDetails.Stores.FirstOrDefault());

            // One row per distinct level. Rows without a key in dictionary have no choice yet.
            mAdapter = new StoreSelectionAdapter(storeLevels.Count, dictionary, mainStoreDetails.Stores);
            mAdapter.ItemClick += OnItemClick;
            mRecyclerView.SetAdapter(mAdapter);
        }

        // Opens the picker for a level row. It lists that level's stores and pre-selects the row's
        // current choice by name, or the first entry when there is none.
        void OnItemClick(object sender, int position)
        {
            try
            {
                pickerContainerView.Visibility = ViewStates.Visible;
                pickerSelection = position;
                // Row position maps to a level ID through storeLevels. For example, row 1 with
                // levels [1,2,3] reads key "2".
                var levelStores = filteredDictionary[storeLevels[position].ToString()];

                int index = 0;

                // The current choice is looked up only when the row has one and it is not the
                // placeholder.
                if (dictionary.ContainsKey(position.ToString()))
                {
                    // The choice must also appear among the stores under the current selection;
                    // otherwise index stays 0.
                    var selectedItemModel = filteredStoreDetails.Stores.Where(arg1 => arg1.hierarchyID == dictionary[position.ToString()].hierarchyID && dictionary[position.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString())).FirstOrDefault();

                    if (selectedItemModel != null)
                    {
                        // Match is by name, so FindIndex returns -1 when the name is not in the
                        // level list.
                        index = levelStores.FindIndex(a => a.hierarchyName == selectedItemModel.hierarchyName);
                    }
                }

                // A new adapter per tap replaces the previous picker state and event subscription.
                mPickerAdapter = new PickerModelAdapterStore(levelStores, index);
                mPickerAdapter.ItemClick += OnPickerItemClick;
                mPickerRecyclerView.SetAdapter(mPickerAdapter);
                mPickerRecyclerView.BringToFront();
                // Scrolls so the pre-selected store is visible.
                mPickerRecyclerView.GetLayoutManager().ScrollToPosition(index);
            }
            catch
            {
            }

        }

        // Records the tapped picker position and redraws so the highlight moves. Nothing is
        // applied until Done.
        void OnPickerItemClick(object sender, int position)
        {
            mPickerAdapter.LastSelectedIndex = position;
            mPickerAdapter.NotifyDataSetChanged();
        }

        // Set by the first Back press and cleared two seconds later.
        bool doubleBackToExitPressedOnce = false;

        // Two Back presses within 2000 ms finish the activity. The first press only shows a hint
        // toast.
        public override void OnBackPressed()
        {
            // Second press inside the window.
            if (doubleBackToExitPressedOnce)
            {
                base.OnBackPressed();
                this.Finish();
                return;
            }

            // Arms the window and shows the exit hint.
            doubleBackToExitPressedOnce = true;
            Toast.MakeText(this, "Press to exit", ToastLength.Short).Show();

            // Clears the flag after two seconds, so a later press starts over.
            new Handler().PostDelayed(() =>
            {
                doubleBackToExitPressedOnce = false;
            }, 2000);
        }
       

        #endregion

        #region Menu Drawer Methods

   
        // Rebuilds the drawer from the menu service. The response is cached in App.AppMenuDetails
        // only when it validates, and only enabled menus are kept. The method is async void, so
        // callers continue before icons finish loading.
        public async void LoadMenuDetails()
        {
            // Clears existing items so repeated calls do not duplicate them.
            navigationView.Menu.Clear();
            MenuDetails menuDetails = new MenuDetails();
            menuDetails = service.GetMenus(AppSession.User);
            // ValidateObject receives the activity as well as the response.
            if (service.ValidateObject(menuDetails, this))
            {
                App.AppMenuDetails = menuDetails;
                // Disabled menus are removed before items are added.
                menuDetails.Menus = menuDetails.Menus.Where(arg => arg.IsEnabled).ToList();
            }

            // The drawer is filled from the cached App.AppMenuDetails, not from the local
            // variable.
            if (menuDetails.IsValid)
            {
                navigationView.ItemIconTintList = null;
                foreach (MenuModel currentItem in App.AppMenuDetails.Menus)
                {
                    // The item is added under MenuName, then its title is set to MenuValue. The
                    // value is what shows, and NavigationView_NavigationItemSelected reads it back
                    // through ToString.
                    var menuItem = navigationView.Menu.Add(currentItem.MenuName).SetTitle(currentItem.MenuValue);
                    // Icons are fetched one at a time, in menu order.
                    await DownloadManager.FromUrl(currentItem.ImageURL, menuItem);
                    navigationView.RefreshDrawableState();
                }
            }
        }

        // Rebuilds the drawer from the cached menus without calling the service, then checks the
        // item for App.selectedMenuItem. Failures are ignored.
        public async void LoadMenuFromAppSession()
        {
            try
            {
                navigationView.Menu.Clear();
                navigationView.ItemIconTintList = null;
                foreach (MenuModel currentItem in App.AppMenuDetails.Menus)
                {
                    var menuItem = navigationView.Menu.Add(currentItem.MenuName).SetTitle(currentItem.MenuValue);
                    await DownloadManager.FromUrl(currentItem.ImageURL, menuItem); 
                }

                // Position among enabled menus matches drawer order, because only enabled menus
                // were added.
                var menuIndex = -1;

                if (App.AppMenuDetails != null)
                {
                    var list = App.AppMenuDetails.Menus.Where(arg => arg.IsEnabled).ToList();
                    MenuModel foundItem = list.Where(arg => arg.MenuValue == App.selectedMenuItem).FirstOrDefault();

                    menuIndex = list.IndexOf(foundItem);
                }

                // Marks the page currently shown.
                navigationView.Menu.GetItem(menuIndex).SetChecked(true);

                navigationView.RefreshDrawableState();
            }
            catch
            {
               
            }

        }
        #endregion

        #region Menu Action Bar Methods
        // Inflates the toolbar menu and sets localized titles. The language item carries the
        // login-header label, and the settings item shows the user name followed by two spaces.
        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            global::Android.Views.IMenuItem item = menu.FindItem(Resource.Id.action_language);
            // This item performs logout in OnOptionsItemSelected.
            item.SetTitle(service.GetResourceValue(ALNERAService.EnumResourceLabels.strAppHeaderLogin.ToString()));

            global::Android.Views.IMenuItem changeserviceitem = menu.FindItem(Resource.Id.action_serialkey);
            changeserviceitem.SetTitle(service.GetResourceValue(ALNERAService.EnumResourceLabels.strChangeService.ToString()));

            global::Android.Views.IMenuItem Usermenuitem = menu.FindItem(Resource.Id.action_settings);
            // A blank user name leaves the resource's default title.
            if (!string.IsNullOrEmpty(AppSession.User.UserName))
            {
                Usermenuitem.SetTitle(string.Format("{0}  ", AppSession.User.UserName));               
            }
            return true;
        }


        // Every toolbar selection first rebuilds the drawer from the service and from the cache,
        // then handles the item.
        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            // Both loaders are async void, so their work overlaps with the handling below.
            LoadMenuDetails();
            LoadMenuFromAppSession();
            switch (item.ItemId)
            {
                // The home button opens the drawer from the start edge.
                case global::Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    return true;

                case Resource.Id.action_language:
                    try
                    {
                        // Logout result replaces the session user.
                        AppSession.User = service.Logout(AppSession.User);
                        // A successful logout, or an already invalid token, clears the remembered
                        // login, language, menu and store state before opening login.
                        if (AppSession.User.IsValid || !AppSession.User.IsValidToken)
                        {
                            App.Username = string.Empty;
                            App.Password = string.Empty;
                            App.RememberPassword = "false";
                            App.LastLoggedInLanguage = "1";
                            App.selectedMenuItem = string.Empty;
                            AppSession.User.Token = string.Empty;
                            AppSession.User.StoreId = 0;
                            AppSession.User.LevelId = 0;
                            AppSession.SelectedLanguageID = "1";
                            // Blank values make OnCreate ignore the saved store on the next start.
                            ISharedPreferences preferences = GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
                            preferences.Edit().PutString("StoreId", string.Empty).Commit();
                            preferences.Edit().PutString("LevelId", string.Empty).Commit();

                            var intent1 = new Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.LoginActivity));
                            intent1.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            StartActivity(intent1);
                        }
                        else
                        {
                            new AlertService().ShowAlert(AppSession.User.Message, this);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return true;

                // Changing service clears the serial key. ValidateTokenAndLoad then opens the
                // configuration screen, and configuration starts immediately.
                case Resource.Id.action_serialkey:
                    AppSession.User = service.Logout(AppSession.User);
                    // Empty serial key makes later redirects send the user to configuration.
                    App.SerialKey = string.Empty;
                    App.selectedMenuItem = string.Empty;
                    var intent = new Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.FussionhuburlActivity));
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                    return true;

            }
            return base.OnOptionsItemSelected(item);
        }

        // Records the chosen menu, closes the drawer and shows a spinner. It then opens the
        // landing page on a background thread and dismisses the spinner on the UI thread.
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            // A menu item's ToString gives its title, which LoadMenuDetails set to the MenuValue.
            App.selectedMenuItem = e.MenuItem.ToString();
            e.MenuItem.SetChecked(true);
            drawerLayout.CloseDrawers();
            // Indeterminate spinner shown while the landing page is started.
            ProgressDialog ringProgress = ProgressDialog.Show(this, "", "Please wait...", true);

            ringProgress.SetProgressStyle(ProgressDialogStyle.Spinner);
            // Navigation runs off the UI thread so the spinner can draw.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                service.NavigateToLandingPage(global::Android.App.Application.Context, this, e.MenuItem.ToString());
                this.OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_popup_exit);
                // Dialogs must be dismissed on the UI thread.
                RunOnUiThread(() => ringProgress.Dismiss());
            })).Start();
        } 
        #endregion

        public void SetupDrawerContent()
        {

        }

        // Loads display names for the current StoreId. The session value is replaced only on a
        // valid response; otherwise the previous names stay.
        private void LoadPreferredNameInSession()
        {
            PreferenceNames preferenceNames = service.GetPreferredNames(AppSession.User, AppSession.User.StoreId);
            // Invalid responses are dropped silently.
            if (preferenceNames.IsValid)
            {
                AppSession.PreferredNames = preferenceNames;
            }
        }

        // Loads request-callback data. Its Client field is the footer's fallback name for the
        // default hierarchy.
        private void LoadRequestACallbackInSession()
        {
            RequestCallBack requestCallback = service.GetRequestCallBackData(AppSession.User);

            // Valid data replaces the session copy; an invalid response shows its message instead.
            if (requestCallback.IsValid)
            {
                AppSession.RequestCallback = requestCallback;
            }
            else
            {
                new AlertService().ShowAlert(requestCallback.Message, this);
            }
        }

        // Re-validates the stored serial key. A valid key runs the store-storage check; an invalid
        // one opens the configuration screen.
        private void CheckSerialKey()
        {
            SerialKey serialKey = service.AuthenticateSerialKey(App.SerialKey);
            if (serialKey.IsValid)
            {
                CheckPreferableStoreStorage();
            }
            else
            {
                // Started without clear flags, so this activity stays below configuration in the
                // back stack.
                StartActivity(new Intent(global::Android.App.Application.Context, typeof(ALNERA.Android.Activities.FussionhuburlActivity)));
                return;
            }
        }

        // Any error from the storage check is swallowed.
        private void CheckPreferableStoreStorage()
        {
            try
            {
                service.CheckPreferableStoreStorage(AppSession.User);
            }
            catch
            {
            }

        }

       
        #region Occ Store Filter
        // Same wiring as LoadFilterControlDetails, but the stores come from the Occ service calls
        // through LoadStoresOcc. It shares every filter field, the Done handler and the row click
        // handler with the standard filter.
        public virtual void LoadFilterControlOccDetails(global::Android.App.Activity childActivity)
        {
            RunOnUiThread(() =>
            {
                var container = childActivity.FindViewById(Resource.Id.ActivityInclude);
                container.Click += delegate (object sender, EventArgs e)
                {
                    HideFilterandPickerView();
                };

                filteredStoreDetails = new StoreDetails();
                dictionary = new Dictionary<string, StoreModel>();
                filteredDictionary = new Dictionary<string, List<StoreModel>>();
                mRecyclerView = childActivity.FindViewById<RecyclerView>(Resource.Id.recyclerView);
                mPickerRecyclerView = childActivity.FindViewById<RecyclerView>(Resource.Id.recyclerViewPicker);
                pickerContainerView = childActivity.FindViewById<LinearLayout>(Resource.Id.PickerContainer);
                filterContainerView = childActivity.FindViewById<LinearLayout>(Resource.Id.FilterContainer);
                pickerDone = childActivity.FindViewById<Button>(Resource.Id.btnDone);
                filterButton = childActivity.FindViewById<Button>(Resource.Id.btnFilter);
                pickerCancel = childActivity.FindViewById<Button>(Resource.Id.btnCancel);
                locationFooterValue = childActivity.FindViewById<TextView>(Resource.Id.tvLocationFooterValue);
                dayFooterValue = childActivity.FindViewById<TextView>(Resource.Id.tvDayFooterValue);
                mLayoutManager = new LinearLayoutManager(this);
                filterContainerView.Visibility = ViewStates.Gone;
                dayFooterValue.Text = DateTime.Now.ToString("dd-MMM-yy");
                mRecyclerView.SetLayoutManager(mLayoutManager);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));

                filterButton.Click += delegate (object sender, EventArgs e)
                {
                    PopupFilter();
                };

                pickerCancel.Click += delegate (object sender, EventArgs e)
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                pickerDone.Click += delegate (object sender, EventArgs e)
                {
                    try
                    {
                        PickerDoneButtonPressed();
                        pickerContainerView.Visibility = ViewStates.Gone;
                    }
                    catch (Exception)
                    {
                    }

                };
            });

            // A non-zero LevelId picks the saved store; zero uses the server default.
            if (AppSession.User.LevelId != 0)
            {
                LoadStoresOcc(AppSession.User.StoreId, AppSession.User.LevelId);
            }
            else
            {
                LoadStoresOcc(AppSession.User.FilterData.HierarchyID, AppSession.User.FilterData.LevelID);
            }
        }

        // Mirrors LoadStores step for step, with the Occ hierarchy calls in place of the standard
        // ones.
        private void LoadStoresOcc(int storeID, int levelID)
        {
            StoreDetails mainStoreDetails = service.GetHierarchyStoresOcc(AppSession.User, 0);
            StoreDetails initialStoreDetails = service.GetHierarchyStoresOcc(AppSession.User, storeID);
            // The Occ chain for storeID decides the initial row choices and footer name.
            StoreDetails selectedStoreDetails = service.GetHierarchyUserStoreOcc(AppSession.User, storeID);

            
            service.ValidateObject(mainStoreDetails, this);
            service.ValidateObject(selectedStoreDetails, this);

            var setStore = selectedStoreDetails.Stores.Where(arg1 => arg1.levelID == levelID).FirstOrDefault();
            RunOnUiThread(() =>
            {
                if (selectedStoreDetails.Stores.Count == 1)
                {
                    setStore = selectedStoreDetails.Stores.FirstOrDefault();
                }
                else if (selectedStoreDetails.Stores.Count == 0 && AppSession.RequestCallback != null)
                {
                    locationFooterValue.Text = AppSession.RequestCallback.Client;
                    AppSession.User.hiearachyName = AppSession.RequestCallback.Client;

                }

                if (setStore != null)
                {
                    SelectedStore = setStore;
                    if (SelectedStore.hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString()))
                    {
                        locationFooterValue.Text = SelectedStore.hierarchyName;
                        AppSession.User.hiearachyName = SelectedStore.hierarchyName;
                    }
                    else
                    {

                        if (SelectedStore.hierarchyID == defaultHierarchyID)
                        {
                            if (AppSession.RequestCallback != null)
                            {
                                locationFooterValue.Text = AppSession.RequestCallback.Client;
                                AppSession.User.hiearachyName = AppSession.RequestCallback.Client;
                            }
                        }
                        else
                        {
                            var storemodel = initialStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                            if (storemodel != null)
                            {
                                locationFooterValue.Text = storemodel.hierarchyName;
                                AppSession.User.hiearachyName = storemodel.hierarchyName;
                            }
                        }
                    }
                }

            });
            // deduce levels
            storeLevels = mainStoreDetails.Stores.Select(row => row.levelID).Distinct().ToList();

            // Build dictionary
            foreach (var level in storeLevels)
            {
                var levelList = new List<StoreModel>();
                levelList = mainStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                // Add throws on duplicate level keys, so the map must be fresh, as
                // LoadFilterControlOccDetails makes it.
                filteredDictionary.Add(level.ToString(), levelList);
            }

            filteredStoreDetails = initialStoreDetails;

            int i = 0;
            var tempLevelID = AppSession.User.FilterData.LevelID;
            if (AppSession.User.LevelId != 0)
            {
                tempLevelID = AppSession.User.LevelId;
            }
            foreach (StoreModel model in selectedStoreDetails.Stores)
            {
                // Row i holds the i-th store of the Occ chain.
                dictionary.Add(i.ToString(), model);
                i++;
            }

            UpdateStoreInitialOcc(selectedStoreDetails.Stores.FirstOrDefault());

            mAdapter = new StoreSelectionAdapter(storeLevels.Count, dictionary, mainStoreDetails.Stores);
            mAdapter.ItemClick += OnItemClick;
            mRecyclerView.SetAdapter(mAdapter);
        }

        // Occ counterpart of LoadStoreDetails. It reloads the Occ stores under the chosen store
        // and narrows the deeper levels.
        public virtual void LoadStoreDetailsOcc(StoreModel storeModel)
        {
            SelectedStore = storeModel;

            var selectedLocationName = mPickerAdapter.SelectedItem.hierarchyName;
            if (mPickerAdapter.SelectedItem.hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.strno_stores_found.ToString()))
            {
                if (SelectedStore.hierarchyID == defaultHierarchyID)
                {
                    if (AppSession.RequestCallback != null)
                    {
                        selectedLocationName = AppSession.RequestCallback.Client;
                    }
                }
                else
                {
                    var storemodel = filteredStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                    if (storemodel != null)
                    {
                        selectedLocationName = storemodel.hierarchyName;
                    }
                }
            }

            // The Occ list under the chosen hierarchy becomes the source for deeper levels.
            filteredStoreDetails = service.GetHierarchyStoresOcc(AppSession.User, storeModel.hierarchyID);

            service.ValidateObject(filteredStoreDetails, this);

            // Only levels with a larger ID than the chosen store's level are replaced.
            foreach (var level in storeLevels)
            {
                var levelList = new List<StoreModel>();
                if (SelectedStore.levelID < level)
                {
                    levelList = filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                    filteredDictionary[level.ToString()] = levelList;
                }
            }
        }


        // Occ counterpart of UpdateStoreInitial. The parent's own level lists every store in the
        // tree, and the other levels list the stores under the parent.
        private void UpdateStoreInitialOcc(StoreModel parentModel)
        {
            if (parentModel != null)
            {
                var filteredList = service.GetHierarchyStoresOcc(AppSession.User, parentModel.hierarchyID);
                var mainList = service.GetHierarchyStoresOcc(AppSession.User, 0);

                foreach (var level in storeLevels)
                {
                    var levelList = new List<StoreModel>();

                    // Keeps the full sibling list for the parent's level so another store at that
                    // level can be chosen.
                    if (level == parentModel.levelID)
                    {
                        levelList = mainList.Stores.Where(row => row.levelID == level).ToList();
                    }
                    else
                    {
                        levelList = filteredList.Stores.Where(row => row.levelID == level).ToList();
                    }

                    filteredDictionary[level.ToString()] = levelList;
                }
            }
        }


        #endregion




    }
}
