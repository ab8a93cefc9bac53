/*
 * Implements the login screen: it checks that the host is reachable, wires up username and
 * password entry, a remember-password checkbox, a language picker and a change-server button.
 * OnCreate finds the views, then DeclareControls builds the language adapter from
 * AppSession.LaunchLanguageDetail and LoadControlsforLanguage fills the localized labels through
 * the UI service. Submitting runs AuthenticateUser on a background thread behind a spinner dialog.
 * On success it stores the user and resource data in AppSession and the credentials in App, then
 * navigates to store selection or the landing page. Alerts raised from the worker go through
 * RunOnUiThread.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using ALNERA.Services.Common;
using Android.Views.InputMethods;
using Android.Support.V7.Widget;
using static Android.Widget.TextView;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "LoginActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
        private Button submitBtn;
        private Button enterurlBtn;
        private EditText usernameEdt;
        private EditText passwordEdt;
        private TextView titleTv;
        private TextView languageNameTv;
        private CheckBox rememberpasswordCheckbox;
        private IUIService service;
        private IInternetAvailability internetAvailability;
        Intent myIntent;
        private RelativeLayout relativeLayout;
        private LinearLayout languageLayout;
        private LinearLayout pickerContainerView;
        private LanguageAdapter languageAdapter;
        private RecyclerView mPickerRecyclerView;
        private Button pickerDone;
        private Button pickerCancel;
        private LaunchAppLanguageCodeDetails languages;
        /// <summary>
        /// Preselected adapter position; it is 0 when DeclareControls builds the adapter in
        /// OnCreate and is updated only by OnItemlanguageClick.
        /// </summary>
        int languageIndex;
        /// <summary>
        /// Set by the first Back press and cleared by a handler posted 2000 ms later; a second
        /// press inside that window closes the activity.
        /// </summary>
        private bool doubleBackToExitPressedOnce;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Login_layout);
                service = new UIService();
                internetAvailability = new InternetAvailability();
                // If the host is unreachable this starts NetworkActivity, but OnCreate keeps
                // going, so the view setup below still runs.
                checkNetWork();
                submitBtn = FindViewById<Button>(Resource.Id.loginBtn);
                enterurlBtn = FindViewById<Button>(Resource.Id.newserverAddressBtn);
                titleTv = FindViewById<TextView>(Resource.Id.login_TitleTextView);
                usernameEdt = FindViewById<EditText>(Resource.Id.login_UserNameEditText);
                passwordEdt = FindViewById<EditText>(Resource.Id.login_PasswordEditText);
                rememberpasswordCheckbox = FindViewById<CheckBox>(Resource.Id.login_rememberpassword_checkboxs);
                relativeLayout = FindViewById<RelativeLayout>(Resource.Id.loginLayout);
                // Must come after the FindViewById calls above, because LoadControlsforLanguage
                // writes to those views. It also reads AppSession.LaunchLanguageDetail.Languages
                // directly, so if that throws, control lands in the catch and none of the handlers
                // below get attached.
                DeclareControls();
                relativeLayout.Click += delegate
                {
                    var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    if (this.CurrentFocus != null)
                    {
                        imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
                    }
                };
                // The flag is kept as a string; any value other than exactly "true", null
                // included, leaves the box unchecked.
                if (App.RememberPassword == "true")
                {
                    rememberpasswordCheckbox.Checked = true;
                }
                else
                {
                    rememberpasswordCheckbox.Checked = false;
                }
            
                // Each tap saves the flag at once, whether or not a login follows.
                rememberpasswordCheckbox.Click += delegate
                {
                    if(rememberpasswordCheckbox.Checked)
                    {
                        App.RememberPassword = "true";
                    }
                    else
                    {
                        App.RememberPassword = "false";
                    }
                 };
                
                submitBtn.Click += (sender, e) =>
                {
                    HideKeypad();
                    // The dialog is shown on the UI thread before the worker starts. The worker
                    // dismisses it through RunOnUiThread once AuthenticateUser returns, whether
                    // that call succeeded, showed an alert or returned early, because
                    // AuthenticateUser catches its own exceptions.
                    ProgressDialog progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    // The network calls run on a plain thread, so the UI stays responsive;
                    // AuthenticateUser reads the edit texts and the checkbox from this thread.
                    new Thread(new ThreadStart(delegate
                    {
                        AuthenticateUser();
                        RunOnUiThread(() => progressDialog.Dismiss());
                    })).Start();
                };

                enterurlBtn.Click += (sender, e) =>
                {
                    HideKeypad();
                    // Clears the saved credentials and moves to the server URL screen.
                    ClearData();
                };
                usernameEdt.SetSingleLine(true);
                usernameEdt.SetImeActionLabel("Next", ImeAction.Next);
                // Pressing Next on the username field moves focus to the password field.
                usernameEdt.EditorAction += UserNameEditorActionListener;
                passwordEdt.SetImeActionLabel("Done", ImeAction.Done);
            }
            catch (Exception ex)
            {
                // Any exception during setup is shown as an alert, and every step after the line
                // that threw is skipped.
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        private void LoadControlsforLanguage()
        {
           
            if (AppSession.LaunchLanguageDetail != null)
            {
                // When no language is stored, "1" is used and saved back, so later calls and
                // AuthenticateUser see the same ID. Example: a stored "3" finds LanguageID 3,
                // shows its DisplayName and sets SelectedLanguageID to "3".
                string langID = "1";
                if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                {
                    langID = App.LastLoggedInLanguage;
                }
                else
                {
                    App.LastLoggedInLanguage = langID;
                }
                var lng = AppSession.LaunchLanguageDetail.Languages.Where(arg => arg.LanguageID == Convert.ToInt32 (langID)).FirstOrDefault();
                 languageNameTv.Text =  lng.DisplayName;
                AppSession.SelectedLanguageID = lng.LanguageID.ToString();

            }

            // The labels are looked up by enum name through GetResourceValue, and this runs even
            // when LaunchLanguageDetail is null. It runs again after picker Done, so the text
            // follows the newly assigned AppSession.ResourceDetail. The login button and the title
            // use the same key.
            submitBtn.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.LOGIN_HEADER_DESCRIPTION.ToString());
            usernameEdt.Hint = service.GetResourceValue(ALNERAService.EnumResourceLabels.USERNAME_LOGIN_DESCRIPTION.ToString());
            passwordEdt.Hint = service.GetResourceValue(ALNERAService.EnumResourceLabels.PASSWORD_LOGIN_DESCRIPTION.ToString());
            enterurlBtn.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.CHANGE_URL.ToString());
            titleTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.LOGIN_HEADER_DESCRIPTION.ToString());
            rememberpasswordCheckbox.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.REMEMBER_PASSWORD.ToString());
            
        }
        private void DeclareControls()
        {
            // The adapter receives languageIndex as its starting selected position.
            languageAdapter = new LanguageAdapter(AppSession.LaunchLanguageDetail.Languages, languageIndex);
            languageAdapter.ItemClickLanguages += OnItemlanguageClick;
            mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.language_mPickerRecyclerView);
            pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
            languageNameTv = FindViewById<TextView>(Resource.Id.language_name);
            languageLayout = FindViewById<LinearLayout>(Resource.Id.language_layout);
            pickerDone = FindViewById<Button>(Resource.Id.language_picker_done_button);
            pickerCancel = FindViewById<Button>(Resource.Id.language_picker_cancel_button);
            // Clearing the text transformation makes the picker buttons show their captions
            // exactly as written.
            pickerCancel.TransformationMethod = null;
            pickerDone.TransformationMethod  = null;
            LoadControlsforLanguage();
            
            // Tapping the language row shows the picker overlay; Selectlanguage attaches the
            // adapter and a new layout manager every time the picker opens.
            languageLayout.Click += (sender, e) =>
            {
                if (languageAdapter != null)
                {
                    pickerContainerView.Visibility = ViewStates.Visible;
                    Selectlanguage();
                }
            };
            pickerCancel.Click += (sender, e) =>
            {
                pickerContainerView.Visibility = ViewStates.Gone;
            };
            // Done hides the picker first, then fetches the initial resources for the chosen
            // language. Only if ValidateObject accepts them are the shown name, the saved language
            // and AppSession.ResourceDetail updated and the labels reloaded. If no item is
            // selected or validation fails, nothing changes except that the picker closes.
            pickerDone.Click += (sender, e) =>
            {
                try
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                    if (languageAdapter != null)
                    {
                        if (languageAdapter.SelectedItem != null)
                        {
                            var resourceDetail = service.GetInitialResources(languageAdapter.SelectedItem.LanguageID);
                            if (!service.ValidateObject(resourceDetail, this))
                                return;
                            languageNameTv.Text = languageAdapter.SelectedItem.DisplayName;
                            App.LastLoggedInLanguage = languageAdapter.SelectedItem.LanguageID.ToString();
                            AppSession.ResourceDetail = resourceDetail;
                            LoadControlsforLanguage();
                        }
                    }
                }
                catch (Exception ex)
                {
                    new AlertService().ShowAlert(ex.Message, this);
                }
            };
        }

        /// <summary>
        /// Records the tapped position both here and in the adapter, and NotifyDataSetChanged
        /// redraws the rows to show the highlight; the choice only takes effect on Done.
        /// </summary>
        private void OnItemlanguageClick(object sender, int position)
        {
            languageIndex = position;
            languageAdapter.LastSelectedIndex = position;
            languageAdapter.NotifyDataSetChanged();
        }
        private void Selectlanguage()
        {
            try
            {
                mPickerRecyclerView.SetAdapter(languageAdapter);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            }
            catch { }
        }

        private void checkNetWork()
        {
            try
            {
                // Exceptions from the reachability check are swallowed, which counts as reachable.
                if (internetAvailability.IsHostReachable() == false)
                {
                    myIntent = new Intent(this, typeof(NetworkActivity));
                    // ClearTask together with NewTask removes this activity from the back stack,
                    // so Back from the network screen does not return here.
                    myIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(myIntent);
                    OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave);
                }
            }
            catch { }
        }

        public override void OnBackPressed()
        {
            // The first press shows a toast and arms the flag; a second press within 2000 ms runs
            // the default Back handling and finishes the activity.
            if (doubleBackToExitPressedOnce)
            {
                base.OnBackPressed();
                this.Finish();
                return;
            }
          
            this.doubleBackToExitPressedOnce = true;
            Toast.MakeText(this, "Press to exit", ToastLength.Short).Show();

            // OnBackPressed runs on the UI thread, so the Handler created here resets the flag on
            // that same thread.
            new Handler().PostDelayed(() => { doubleBackToExitPressedOnce = false; }, 2000);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        private void HideKeypad()
        {
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            if (this.CurrentFocus != null)
            {
                imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
        }

        private void UserNameEditorActionListener(object sender, EditorActionEventArgs e)
        {
            try
            {
                // The event stays unhandled by default so other editor actions keep their usual
                // behavior; only Next moves focus and consumes the event.
                e.Handled = false;
                if (e.ActionId == ImeAction.Next)
                {
                    this.passwordEdt.RequestFocus();

                    e.Handled = true;
                }
                
            }
            catch { }
        }

        private void ClearData()
        {
            try
            {
                // The serial key, credentials and remember flag are reset before navigating, so
                // the URL screen starts with no saved login.
                App.SerialKey = string.Empty;
                App.Username = string.Empty;
                App.Password = string.Empty;
                App.RememberPassword = "false";
                Intent intent = new Intent(Application.Context, typeof(FussionhuburlActivity));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave);
            
            }
            catch { }
        }

        /// <summary>
        /// Runs on the worker thread. It builds a User from the fields, authenticates, loads
        /// resources, preferences and filter data into AppSession, then navigates. Each failure
        /// shows an alert on the UI thread and leaves the user on this screen.
        /// </summary>
        private void AuthenticateUser()
        {
            try
            {
                // If the host is unreachable this starts NetworkActivity but does not stop this
                // method, so authentication is still tried.
                checkNetWork();
                User user = new User();
                user.UserName = usernameEdt.Text.Trim();
                user.Password = passwordEdt.Text.Trim();
                user.SerialKey = App.SerialKey;
                // The check runs after trimming, so input made only of spaces counts as empty.
                if (string.IsNullOrEmpty(user.UserName) || string.IsNullOrEmpty(user.Password))
                {
                    RunOnUiThread(() => new AlertService().ShowAlert(service.GetResourceValue(ALNERAService.EnumResourceLabels.EMPTYUSERORPASSWORD.ToString()), this));
                    return;
                }
                // The returned User replaces the local one; its IsValid and Message decide the
                // outcome.
                user = service.AuthenticateUser(user);
                if (user.IsValid)
                {
                    AppSession.User = user;

                    if (App.LastLoggedInLanguage != null && !string.IsNullOrEmpty(App.LastLoggedInLanguage))
                    {
                        // The stored language overrides DescLanguageId before GetResource is
                        // called, so the resources come back in that language; reversing these
                        // steps would load the default language.
                        AppSession.User.DescLanguageId = Convert.ToInt32(App.LastLoggedInLanguage);
                    }
                    //     Resource detail
                    AppSession.ResourceDetail = service.GetResource(AppSession.User);
                    // Only the name, serial key and token are copied for the preferred-measure
                    // request.
                    User resUser = new User();
                    resUser.UserName = AppSession.User.UserName;
                    resUser.SerialKey = AppSession.User.SerialKey;
                    resUser.Token = AppSession.User.Token;
                    App.SessionValid = true;
                    // The credentials are stored as typed, without the trimming applied to the
                    // authentication request.
                    App.Username = usernameEdt.Text;
                    App.Password = passwordEdt.Text;
                    if (rememberpasswordCheckbox.Checked)
                    {
                        App.RememberPassword = "true";
                    }
                    else
                    {
                        App.RememberPassword = "false";
                    }
                   
                    var prferencialStore = service.CheckPreferableStoreStorage(AppSession.User);
                    var res = service.GetPreferredSelectedMeasure(resUser);
                    AppSession.User.PreferredSelectedMeasure = res.PreferredSelectedMeasure;
                    FilterData response = service.GetFilterData(AppSession.User, string.Empty);
                    // Only valid filter data sets StoreId, LevelId and FilterData and leads on. A
                    // null preferred store opens store selection; otherwise the landing page
                    // opens.
                    if (response.IsValid)
                    {
                        AppSession.User.StoreId = response.HierarchyID;
                        AppSession.User.LevelId = response.LevelID;
                        AppSession.User.FilterData = response;
                        if (prferencialStore == null)
                            StartActivity(new Intent(this, typeof(PreferedStoreSelectionActivity)));
                        else
                        service.NavigateToLandingPage(Application.Context, this,string.Empty);
                    }
                    else
                    {
                        // Invalid filter data shows its message, and the user stays on this screen
                        // even though the session data above is already set.
                        RunOnUiThread(() => new AlertService().ShowAlert(response.Message, this));
                    }

                }
                else
                {
                    RunOnUiThread(() => new AlertService().ShowAlert(user.Message, this));
                }
            }
            catch (Exception ex)
            {
                // The caller still dismisses the progress dialog after this alert.
                RunOnUiThread(() => new AlertService().ShowAlert(ex.Message, this));
            }
        }
    }
}
