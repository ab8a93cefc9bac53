/*
 * Shows a store's figures for three periods (yesterday, last week, same day last week), three
 * measures at a time. The user can swipe between pages of measures, pick a store level by level
 * from a hierarchy, and hear yesterday's figures read aloud. OnResume drives loading:
 * YesterdayProgressing fetches status and hierarchy data on a worker thread, then on the UI thread
 * LoadDetails fills the bubbles through LoadStatus and LoadStores builds the level rows and picker
 * lists. Tab presses, swipes and the picker all reuse the cached statusDetails and two
 * string-keyed dictionaries: dictionary holds the chosen store per row and filteredDictionary
 * holds the stores offered per level. The spoken summary is started by whichever of text-to-speech
 * initialisation or data loading finishes second, and it is stopped on pause and replayed on
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using ALNERA.Android;
using Android.Content.PM;
using Android.Widget;
using ALNERA.Android.Activities;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Speech.Tts;
using Java.Util;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.V4.App;
using ALNERA.Android.Common;
using ALNERA.Services;
using ALNERAService = ALNERA.Services.ALNERAService;

namespace ALNERA.Android.Activities
{
    /// <summary>
    /// Implementing the TTS init listener means OnInit below receives the engine's startup result,
    /// and the portrait lock keeps the screen in one orientation.
    /// </summary>
    [Activity(Label = "YesterdaystatActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.DesignDemo")]
    public class YesterdaystatActivity : ALNERACompatActivity, TextToSpeech.IOnInitListener, iTTS
    {

        #region Variables
        RecyclerView.LayoutManager mLayoutManager;
        /// <summary>
        /// Adapter for the level rows; a new one is built on each LoadStores and refreshed after a
        /// picker choice is applied.
        /// </summary>
        RecyclerView.Adapter mAdapter;
        /// <summary>
        /// Adapter for the store picker list; a new one is made each time a level row is tapped,
        /// and the Done handler reads it back as PickerModelAdapterStore.
        /// </summary>
        RecyclerView.Adapter mPickerAdapter;
        RecyclerView mRecyclerView;
        RecyclerView mPickerRecyclerView;
        LinearLayout pickerContainerView;
        LinearLayout topbuttonContinerView;
        LinearLayout filterContainerView;
        ImageView imageView1;
        ImageView imageView2;
        ImageView imageView3;
        TextView locationFooterHeader;
        TextView dayFooterHeader;
        TextView dateHeaderTv;
        TextView datevalueTv;
        TextView dayHeaderTv;
        TextView dayValueTv;
        TextView locationHeaderTv;
        TextView locationValueTv;
        TextView tvheading1;
        TextView tvheading2;
        TextView tvheading3;
        TextView tvvalue1;
        TextView tvvalue2;
        TextView tvvalue3;
        Button pickerDone;
        Button pickerCancel;
        Button filterButton;
        /// <summary>
        /// Store most recently applied, either by the initial load or by a picker Done; when its
        /// name is the placeholder, its hierarchyID decides the fallback location label.
        /// </summary>
        private StoreModel SelectedStore { get; set; }
        Button topbutton1, topbutton2, topbutton3;
        Button selectedButton;
        /// <summary>
        /// Set to initialStoreDetails by LoadStores, then replaced by the subtree of each store
        /// chosen in the picker; used to resolve location names and to preselect picker entries.
        /// </summary>
        private StoreDetails filteredStoreDetails;
        /// <summary>
        /// Distinct level IDs in the order they first appear in overallStoreDetails; a tapped row
        /// at position N is treated as level storeLevels[N].
        /// </summary>
        private List<int> storeLevels;
        IUIService service;
        private StatusDetails statusDetails;
        /// <summary>
        /// Tab currently drawn; swipes reload this tab and LoadStatus updates it on every call.
        /// </summary>
        private ALNERAService.EnumResourceLabels CurrentTabName { get; set; }
        /// <summary>
        /// Root hierarchy ID, used when no real store is chosen; a selected store with this ID and
        /// a placeholder name makes the location show the request callback's client name.
        /// </summary>
        private const int defaultHierarchyID = 1;
        /// <summary>
        /// Chosen store per level row, keyed by row index as a string ("0", "1", ...); LoadStores
        /// adds keys with a running counter, so they stay consecutive, which the reset loop in
        /// PickerDoneButtonPressed relies on.
        /// </summary>
        private Dictionary<string, StoreModel> dictionary;
        /// <summary>
        /// Stores offered in the picker for each level, keyed by level ID as a string;
        /// UpdateStoreInitial and UpdateStores narrow these lists.
        /// </summary>
        private Dictionary<string, List<StoreModel>> filteredDictionary;
        /// <summary>
        /// Row index of the level row whose picker is open; PickerDoneButtonPressed uses it to know
        /// which row to update.
        /// </summary>
        private int pickerSelection;
        /// <summary>
        /// Zero-based measure page, moved by swipes and kept when the tab changes.
        /// </summary>
        int CurrentPageNumber { get; set; }
        /// <summary>
        /// Number of measure pages, recomputed by every LoadStatus from the preferred measure
        /// count.
        /// </summary>
        int TotalPageNumber { get; set; }

        LinearLayout measureUpLayout;
        LinearLayout measureDownLayout;
        FrameLayout parentFrameLayout;
        /// <summary>
        /// Taken from the default locale when the activity is constructed and applied to the engine
        /// once OnInit reports success.
        /// </summary>
        private Java.Util.Locale lang = Java.Util.Locale.Default;
        /// <summary>
        /// Summary text with '|' between sentences, built after data loads; speak1 splits on that
        /// character.
        /// </summary>
        private string VoiceResponse;
        /// <summary>
        /// Set in OnPause when speech was cut off, so that OnStart can replay VoiceResponse.
        /// </summary>
        bool isVoiceStopped;
        /// <summary>
        /// Gates building the spoken summary in OnResume; OnCreate sets it true.
        /// </summary>
        bool isVoiceCompletedOnce;
        /// <summary>
        /// True only after OnInit reports success; until then OnResume leaves the speaking to
        /// OnInit.
        /// </summary>
        bool isVoiceReady;

        /// <summary>
        /// Every store in the hierarchy (fetched with ID 0); it is the source of storeLevels and of
        /// the adapter's full store list.
        /// </summary>
        private StoreDetails overallStoreDetails;
        /// <summary>
        /// Subtree of the starting store or filter hierarchy; used to find a parent's name, and it
        /// seeds filteredStoreDetails.
        /// </summary>
        private StoreDetails initialStoreDetails;
        /// <summary>
        /// Chain of stores already selected for the user, one per level row, which fills dictionary
        /// in order.
        /// </summary>
        private StoreDetails selectedStoreDetails;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // Turns the screen on when the activity appears and runs it full screen.
                Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.Fullscreen);
                base.OnCreate(savedInstanceState);
                // Must be created before DeclareControls, which calls service.GetResourceValue for
                // the header labels.
                service = new UIService();

                CurrentTabName = ALNERAService.EnumResourceLabels.yesterday;

                // The screen's own layout is inflated into the body placeholder, so every
                // FindViewById in DeclareControls has to come after this.
                FrameLayout bodyContainer = (FrameLayout)FindViewById(Resource.Id.includebodyID);
                LayoutInflater.Inflate(Resource.Layout.YesterdaystatActivity, bodyContainer);

                FrameLayout statusPickerParentLayout = FindViewById<FrameLayout>(Resource.Id.statusViewpickerParentContainerView);
                // Tapping the backdrop behind the filter and picker closes both of them.
                statusPickerParentLayout.Click += delegate
                {
                    HideFilterandPickerView();
                };

                // Empty objects so handlers that fire before the first load see non-null values;
                // YesterdayProgressing replaces them with real data.
                filteredStoreDetails = new StoreDetails();
                overallStoreDetails = new StoreDetails();
                initialStoreDetails = new StoreDetails();
                selectedStoreDetails = new StoreDetails();
                dictionary = new Dictionary<string, StoreModel>();
                filteredDictionary = new Dictionary<string, List<StoreModel>>();

                DeclareControls();

                // Tab captions come from the localized resource labels, in the order yesterday,
                // last week, same day last week.
                topbutton1.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.yesterday.ToString());
                topbutton2.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.lastWeek.ToString());
                topbutton3.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.sameDayLastWeek.ToString());

                // Starts with the yesterday tab drawn as selected, which matches CurrentTabName
                // and selectedButton.
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(144, 144, 144), false);

                imageView1.SetImageResource(Resource.Mipmap.trafficcount);
                imageView2.SetImageResource(Resource.Mipmap.atv);
                imageView3.SetImageResource(Resource.Mipmap.conversionrate);

                // The level list and the picker list each get their own LinearLayoutManager,
                // because a layout manager can be attached to only one RecyclerView.
                mLayoutManager = new LinearLayoutManager(this);
                selectedButton = topbutton1;
                filterContainerView.Visibility = ViewStates.Gone;
                mRecyclerView.SetLayoutManager(mLayoutManager);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));

                var gestureListener = new GestureListener(this);
                // A swipe toward the bottom goes back one page and a swipe toward the top goes
                // forward one page; the request methods check the page bounds.
                gestureListener.swipeEvent += (object sender, SwipeDirection swipe) =>
                {
                    if (swipe == SwipeDirection.Bottom)
                        SwipeDownRequest();
                    else if (swipe == SwipeDirection.Top)
                        SwipeUpRequest();
                };
                parentFrameLayout.SetOnTouchListener(new OnSwipeTouchListener(this, gestureListener));

                // Paging starts on the first page of three measures.
                CurrentPageNumber = 0;

                // Cancel only hides the picker; the row's earlier choice and the lists stay as
                // they were.
                pickerCancel.Click += delegate {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                // PickerDoneButtonPressed catches and reports its own errors, so the picker is
                // hidden after every Done press.
                pickerDone.Click += delegate
                {
                    try
                    {
                        PickerDoneButtonPressed();
                        pickerContainerView.Visibility = ViewStates.Gone;
                    }
                    catch (Exception) { }
                };

                // Each press of the filter button opens or closes the filter panel.
                filterButton.Click += delegate
                {
                    PopupFilter();
                };

                topbutton1.Click += delegate (object sender, EventArgs e)
                {
                    SelectTab1(sender);
                };

                topbutton2.Click += delegate (object sender, EventArgs e)
                {
                    SelectTab2(sender);
                };

                topbutton3.Click += delegate (object sender, EventArgs e)
                {
                    SelectTab3(sender);
                };

                SetColorToBubbleText();

                // Clearing the transformation shows the captions as written instead of the
                // button's default all-caps form.
                pickerCancel.TransformationMethod = null;
                pickerDone.TransformationMethod = null;

                // No interrupted speech is waiting to be resumed yet.
                isVoiceStopped = false;
                isVoiceCompletedOnce = true;
            }
            catch { }
        }

        /// <summary>
        /// Records that speech was interrupted, so OnStart can play it again, then stops the engine
        /// so it does not keep talking while the screen is hidden.
        /// </summary>
        protected override void OnPause()
        {
            if (textToSpeech.IsSpeaking)
            {
                isVoiceStopped = textToSpeech.IsSpeaking;
                textToSpeech.Stop();
            }
            base.OnPause();
        }

        /// <summary>
        /// Speech is stopped here only when the activity is really finishing.
        /// </summary>
        protected override void OnDestroy()
        {
            if (textToSpeech.IsSpeaking && this.IsFinishing)
            {
                textToSpeech.Stop();
            }
            base.OnDestroy();
        }

        protected override void OnStart()
        {
            if (isVoiceStopped && !string.IsNullOrEmpty(VoiceResponse))
            {
                //resume speech
                speak(VoiceResponse);
                // The flag is cleared so that a later start does not play the same summary again.
                isVoiceStopped = false;
            }
            base.OnStart();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        void TextToSpeech.IOnInitListener.OnInit([GeneratedEnum] OperationResult status)
        {
            // On an error result, the engine is asked to use the default locale.
            if (status == OperationResult.Error)
                textToSpeech.SetLanguage(Java.Util.Locale.Default);

            // On success the captured locale is set and the engine is marked ready. A summary that
            // OnResume already built is spoken here, because OnResume skipped speaking while the
            // engine was not ready. Clearing App.GoogleAssitantMenuItem stops the other path from
            // speaking it a second time.
            if (status == OperationResult.Success)
            {
                textToSpeech.SetLanguage(lang);
                isVoiceReady = true;
                if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem) && VoiceResponse != null)
                {
                    speak1(VoiceResponse);
                    App.GoogleAssitantMenuItem = string.Empty;
                }
            }
        }


        /// <summary>
        /// Same steps as SelectTab1, with the same-day-last-week button and tab.
        /// </summary>
        void SelectTab3(Object sender)
        {
            try
            {
                HideFilterandPickerView();
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                LoadStatus(ALNERAService.EnumResourceLabels.sameDayLastWeek);
                
            }
            catch { }
        }
        /// <summary>
        /// Same steps as SelectTab1, with the last-week button and tab.
        /// </summary>
        void SelectTab2(Object sender)
        {
            try
            {
                HideFilterandPickerView();
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(144, 144, 144), false);
                LoadStatus(ALNERAService.EnumResourceLabels.lastWeek);
                
            }
            catch { }
        }
        /// <summary>
        /// Hides any open overlay and moves the Selected state from the previous tab button to the
        /// sender. It then repaints the three buttons and redraws the bubbles from the
        /// statusDetails already fetched; no new request is made and CurrentPageNumber is kept.
        /// </summary>
        void SelectTab1(Object sender)
        {
            try
            {
                HideFilterandPickerView();
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                ChangeTabBackgroundColor(topbutton3, Color.Rgb(144, 144, 144), false);
                LoadStatus(ALNERAService.EnumResourceLabels.yesterday);
                
            }
            catch { }
        }

        /// <summary>
        /// Opening or closing the filter always closes the picker first; the filter panel itself
        /// switches between visible and gone.
        /// </summary>
        private void PopupFilter()
        {
            pickerContainerView.Visibility = ViewStates.Gone;

            if (filterContainerView.Visibility == ViewStates.Visible)
                filterContainerView.Visibility = ViewStates.Gone;
            else
                filterContainerView.Visibility = ViewStates.Visible;


        }

        #region private methods
        /// <summary>
        /// Looks up every view in the inflated layout and sets the static header labels; it must
        /// run after the layout is inflated and after service is assigned.
        /// </summary>
        private void DeclareControls()
        {
            parentFrameLayout = FindViewById<FrameLayout>(Resource.Id.parentFrameLayout);
            mRecyclerView = FindViewById<RecyclerView>(Resource.Id.my_recycler_view);
            mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.pickerRecyclerView);
            pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
            topbuttonContinerView = FindViewById<LinearLayout>(Resource.Id.topbuttonContinerView);
            filterContainerView = FindViewById<LinearLayout>(Resource.Id.includefilterButton);
            imageView1 = FindViewById<ImageView>(Resource.Id.image1);
            imageView2 = FindViewById<ImageView>(Resource.Id.image2);
            imageView3 = FindViewById<ImageView>(Resource.Id.image3);
            pickerDone = FindViewById<Button>(Resource.Id.filterDoneButton);
            pickerCancel = FindViewById<Button>(Resource.Id.filterCancelButton);
            filterButton = FindViewById<Button>(Resource.Id.filterButton);
            topbutton1 = FindViewById<Button>(Resource.Id.yesterdayButton);
            topbutton2 = FindViewById<Button>(Resource.Id.lastWeekButton);
            topbutton3 = FindViewById<Button>(Resource.Id.thisDayButton);
            measureUpLayout = FindViewById<LinearLayout>(Resource.Id.measureUpLayout);
            measureDownLayout = FindViewById<LinearLayout>(Resource.Id.measureDownLayout);

            dateHeaderTv = FindViewById<TextView>(Resource.Id.dateHeaderTv);
            datevalueTv = FindViewById<TextView>(Resource.Id.datevalueTv);
            dayHeaderTv = FindViewById<TextView>(Resource.Id.dayHeaderTv);
            dayValueTv = FindViewById<TextView>(Resource.Id.dayValueTv);
            locationHeaderTv = FindViewById<TextView>(Resource.Id.locationHeaderTv);
            locationValueTv = FindViewById<TextView>(Resource.Id.locationValueTv);

            tvheading1 = FindViewById<TextView>(Resource.Id.tvheading1);
            tvheading2 = FindViewById<TextView>(Resource.Id.tvheading2);
            tvheading3 = FindViewById<TextView>(Resource.Id.tvheading3);
            tvvalue1 = FindViewById<TextView>(Resource.Id.tvvalue1);
            tvvalue2 = FindViewById<TextView>(Resource.Id.tvvalue2);
            tvvalue3 = FindViewById<TextView>(Resource.Id.tvvalue3);

            // The filter button is shown only when the signed-in user's filter data allows it.
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;

            // These two fields point at the same views as locationHeaderTv and dateHeaderTv,
            // because they use the same IDs.
            locationFooterHeader = FindViewById<TextView>(Resource.Id.locationHeaderTv);
            dayFooterHeader = FindViewById<TextView>(Resource.Id.dateHeaderTv);

            // Header texts get " : " appended; the date header has two spaces before the colon.
            dayHeaderTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.weekDay.ToString()) + " : ";
            locationFooterHeader.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.location.ToString()) + " : ";
            dayFooterHeader.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.displayDate.ToString()) + "  : ";
        }

        //Swipe Gesture
        private void SwipeDownRequest()
        {
            try
            {
                // The page stays at 0 at the lower bound, but the current tab is still reloaded.
                if (CurrentPageNumber != 0)
                {
                    CurrentPageNumber -= 1;
                }
                LoadStatus(CurrentTabName);
            }
            catch { }
        }

        private void SwipeUpRequest()
        {
            try
            {
                // With 3 pages, CurrentPageNumber stops at 2; the tab is reloaded either way.
                if (CurrentPageNumber < TotalPageNumber - 1)
                {
                    CurrentPageNumber += 1;
                }
                LoadStatus(CurrentTabName);
            }
            catch { }
        }

        /// <summary>
        /// All six bubble text views are set to white in code.
        /// </summary>
        private void SetColorToBubbleText()
        {
            tvheading1.SetTextColor(Color.White);
            tvheading2.SetTextColor(Color.White);
            tvheading3.SetTextColor(Color.White);
            tvvalue1.SetTextColor(Color.White);
            tvvalue2.SetTextColor(Color.White);
            tvvalue3.SetTextColor(Color.White);
        }

        /// <summary>
        /// Shows a modal spinner and runs the service calls on a worker thread. It then switches to
        /// the UI thread to fill the views, because views may only be touched there. The loaded
        /// callback runs after LoadDetails and LoadStores and is skipped if either throws.
        /// </summary>
        private void YesterdayProgressing(Action loaded = null)
        {
            var progress = ProgressDialog.Show(this, "", "Please wait...", true);
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                statusDetails = service.GetYesterdaysStatus(AppSession.User, AppSession.User.StoreId);
                // A non-zero LevelId means the user already has a chosen store, so its StoreId
                // roots the hierarchy; otherwise the filter's HierarchyID does. The overall list
                // is always fetched with ID 0.
                if (AppSession.User.LevelId != 0)
                {
                    overallStoreDetails = service.GetHierarchyStores(AppSession.User, 0);
                    initialStoreDetails = service.GetHierarchyStores(AppSession.User, AppSession.User.StoreId);
                    selectedStoreDetails = service.GetHierarchyUserStore(AppSession.User, AppSession.User.StoreId);
                }
                else
                {
                    overallStoreDetails = service.GetHierarchyStores(AppSession.User, 0);
                    initialStoreDetails = service.GetHierarchyStores(AppSession.User, AppSession.User.FilterData.HierarchyID);
                    selectedStoreDetails = service.GetHierarchyUserStore(AppSession.User, AppSession.User.FilterData.HierarchyID);
                }

                RunOnUiThread(() =>
                {
                    try
                    {
                        // LoadDetails fetches statusDetails again for the user's StoreId and
                        // redraws the current tab; the store rows are built only when that status
                        // is valid.
                        if (LoadDetails(CurrentTabName, AppSession.User.StoreId))
                        {
                            if (AppSession.User.LevelId != 0)
                                LoadStores(AppSession.User.StoreId, AppSession.User.LevelId);
                            else
                                LoadStores(AppSession.User.FilterData.HierarchyID, AppSession.User.FilterData.LevelID);
                        }
                        // The callback runs before the spinner is dismissed, so the spinner stays
                        // up while the summary is built.
                        loaded?.Invoke();
                        progress.Dismiss();
                    }
                    catch (Exception)
                    {
                        // On any exception here the spinner is still closed, but the loaded
                        // callback does not run.
                        progress.Dismiss();
                    }
                });
            })).Start();
        }

        /// <summary>
        /// Reloads the data every time the activity comes to the foreground, so the figures, store
        /// rows and spoken summary are rebuilt each time.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                // the spoken text is built once the figures have arrived
                YesterdayProgressing(() =>
                {
                    // Store and level follow the same rule as YesterdayProgressing: the user's own
                    // store when LevelId is non-zero, otherwise the filter's hierarchy and level.
                    var storeID = AppSession.User.StoreId;
                    var levelID = 1;
                    if (AppSession.User.LevelId != 0)
                    {
                        levelID = AppSession.User.LevelId;
                    }
                    else
                    {
                        storeID = AppSession.User.FilterData.HierarchyID;
                        levelID = AppSession.User.FilterData.LevelID;

                    }

                    if (isVoiceCompletedOnce)
                    {
                        // Each measure is looked up among the yesterday entries for the chosen
                        // store by its measure type. The first match's value is used, and "None"
                        // is spoken when there is no match or its value is null.
                        var traffic = statusDetails.StatusList.Where(i => i.name == ALNERAService.EnumResourceLabels.yesterday.ToString() && i.storeid == storeID && i.measuretype == "Traffic").ToList();
                        var atvStats = statusDetails.StatusList.Where(i => i.name == ALNERAService.EnumResourceLabels.yesterday.ToString() && i.storeid == storeID && i.measuretype == "ATV_GBP").ToList();
                        var conversionRateStats = statusDetails.StatusList.Where(i => i.name == ALNERAService.EnumResourceLabels.yesterday.ToString() && i.storeid == storeID && i.measuretype == "ConversionRate").ToList();

                        var traffictext = "None";
                        var atvText = "None";
                        var conversionRateText = "None";

                        if (traffic != null && traffic.Count > 0)
                        {
                            if (traffic[0].measurevalue != null)
                            {
                                traffictext = traffic[0].measurevalue;
                            }
                        }
                        if (atvStats != null && atvStats.Count > 0)
                        {
                            if (atvStats[0].measurevalue != null)
                            {
                                atvText = atvStats[0].measurevalue;
                            }
                        }
                        if (conversionRateStats != null && conversionRateStats.Count > 0)
                        {
                            if (conversionRateStats[0].measurevalue != null)
                            {
                                conversionRateText = conversionRateStats[0].measurevalue;
                            }
                        }
                        // The '|' marks split the text into four sentences for speak1, e.g.
                        // "Yesterdays Stats for <location>.", "Traffic is 120.", "A,T,V is 35.",
                        // "Conversion Rate is 20". The location is read from the label LoadStores
                        // set before this callback ran.
                        VoiceResponse = "Yesterdays Stats for " + locationValueTv.Text + ".| " + "Traffic is " + (traffictext) + ".| A,T,V is " + (atvText) + ".| Conversion Rate is " + (conversionRateText);

                        // The summary is spoken now only if the engine is ready; otherwise OnInit
                        // speaks it when it succeeds. Clearing the menu item means one request
                        // produces one spoken summary.
                        if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem) && isVoiceReady)
                        {
                            speak1(VoiceResponse);
                            App.GoogleAssitantMenuItem = string.Empty;
                        }
                    }
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Speaks each '|'-separated sentence in turn: the first flushes anything already queued,
        /// the rest are appended, and a pause follows each one. The second sentence gets a 1000 ms
        /// pause and every other sentence 600 ms, so the four-sentence summary pauses 600, 1000,
        /// 600 and 600 ms. A null input becomes an empty string, which gives one empty sentence.
        /// </summary>
        public void speak1(string wordsToSay)
        {
            
            Dictionary<string, string> myHash = new Dictionary<string, string>();
            // Every queued utterance carries this same utterance ID.
            myHash.Add("utteranceId", "done");
            string[] Sentences = (wordsToSay ?? string.Empty).Split('|');
            for (int i = 0; i < Sentences.Length; i++)
            {
                if (i == 0)
                {
                    textToSpeech.Speak(Sentences[i].Trim(), QueueMode.Flush, myHash);
                }
                else
                {
                    textToSpeech.Speak(Sentences[i].Trim(), QueueMode.Add, myHash);
                }

                if (i == 1)
                {
                    textToSpeech.PlaySilence(1000, QueueMode.Add, null);
                }
                else
                {
                    textToSpeech.PlaySilence(600, QueueMode.Add, null);
                }
            }
        }
        /// <summary>
        /// Closes both overlays; it is called before each tab switch and when the backdrop is
        /// tapped.
        /// </summary>
        private void HideFilterandPickerView()
        {
            filterContainerView.Visibility = ViewStates.Gone;
            pickerContainerView.Visibility = ViewStates.Gone;
        }

        
        /// <summary>
        /// Sets the location label, then rebuilds the level rows. filteredDictionary gets every
        /// store of each level and dictionary gets the selected store chain in row order.
        /// UpdateStoreInitial then narrows the lists around the first selected store, and a new
        /// adapter is bound to the main list.
        /// </summary>
        private void LoadStores(int storeID, int levelID)
        {
            service.ValidateObject(overallStoreDetails, this);
            service.ValidateObject(selectedStoreDetails, this);

            // Prefers the selected store at levelID, but a single selected store is taken whatever
            // its level. With no selected stores, the request callback's client name is shown when
            // a callback exists.
            StoreModel selectedModel = selectedStoreDetails.Stores.FirstOrDefault(arg1 => arg1.levelID == levelID);

            if (selectedStoreDetails.Stores.Count == 1)
            {
                selectedModel = selectedStoreDetails.Stores.FirstOrDefault();
            }
            else if (selectedStoreDetails.Stores.Count == 0)
            {
                if (AppSession.RequestCallback != null)
                    locationValueTv.Text = AppSession.RequestCallback.Client;
            }

            if (selectedModel != null)
            {
                SelectedStore = selectedModel;
                // A real name is shown as it is. For the placeholder name, the label falls back to
                // the client name at the root hierarchy, or otherwise to the matching store's name
                // in initialStoreDetails.
                if (SelectedStore.hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.selectStore.ToString()))
                {
                    locationValueTv.Text = SelectedStore.hierarchyName;
                }
                else
                {
                    if (SelectedStore.hierarchyID == defaultHierarchyID)
                    {
                        if (AppSession.RequestCallback != null)
                            locationValueTv.Text = AppSession.RequestCallback.Client;
                    }
                    else
                    {
                        StoreModel parentModel = initialStoreDetails.Stores.FirstOrDefault(arg => arg.hierarchyID == SelectedStore.hierarchyID);
                        if (parentModel != null)
                            locationValueTv.Text = parentModel.hierarchyName;
                    }
                }
            }
            else if (selectedStoreDetails.Stores.Count != 0 || AppSession.RequestCallback == null)
            {

                var defaultPref = AppSession.PreferredNames.Names.FirstOrDefault(arg => arg.ShowOrder == 1);
                var name = defaultPref != null ? defaultPref.Name : string.Empty;

                locationValueTv.Text = name;
            }

            // Both dictionaries are cleared first because this runs on every resume; each level
            // key then starts with every store at that level before UpdateStoreInitial narrows it.
            storeLevels = overallStoreDetails.Stores.Select(row => row.levelID).Distinct().ToList();
            dictionary.Clear();
            filteredDictionary.Clear();
            foreach (var level in storeLevels)
            {
                var currentStores = new List<StoreModel>();
                currentStores = overallStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                filteredDictionary.Add(level.ToString(), currentStores);
            }
            filteredStoreDetails = initialStoreDetails;
            int count = 0, selectedLevelID = AppSession.User.FilterData.LevelID;
            if(AppSession.User.LevelId != 0)
            {
                selectedLevelID = AppSession.User.LevelId;
            }
            // Row keys run 0, 1, 2 and so on, in the order the service returned the selected
            // chain, so a tapped row N is paired with storeLevels[N].
            foreach (StoreModel store in selectedStoreDetails.Stores)
            {
                dictionary.Add(count.ToString(), store);
                count++;
            }
            // Only the first selected store decides how the lists are narrowed; with no selected
            // stores, the lists stay as built above.
            UpdateStoreInitial(selectedStoreDetails.Stores.FirstOrDefault());
            // A new adapter and a new ItemClick subscription are made on every load.
            mAdapter = new StoreSelectionAdapter(storeLevels.Count, dictionary, overallStoreDetails.Stores);
            (mAdapter as StoreSelectionAdapter).ItemClick += OnItemClick;
            mRecyclerView.SetAdapter(mAdapter);

        }

        /// <summary>
        /// Opens the picker for the tapped row, listing the stores of level storeLevels[position]
        /// and preselecting the store already chosen for that row.
        /// </summary>
        private void OnItemClick(object sender, int position)
        {
            try
            {
                pickerContainerView.Visibility = ViewStates.Visible;
                // Remembered so that the Done handler knows which row to update.
                pickerSelection = position;
                var levelStores = filteredDictionary[storeLevels[position].ToString()];
                var pickerIndex = 0;
                if (dictionary.ContainsKey(position.ToString()))
                {
                    // The row's store is matched by hierarchyID in filteredStoreDetails and then
                    // by name in the level list. FindIndex gives -1 when the name is not in that
                    // list, and the index stays 0 when the row holds the placeholder or no choice.
                    var selectedItemModel = filteredStoreDetails.Stores.Where(arg1 => arg1.hierarchyID == dictionary[position.ToString()].hierarchyID && dictionary[position.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.selectStore.ToString())).FirstOrDefault();
                    if (selectedItemModel != null)
                        pickerIndex = levelStores.FindIndex(a => a.hierarchyName == selectedItemModel.hierarchyName);
                }

                mPickerAdapter = new PickerModelAdapterStore(levelStores, pickerIndex);
                (mPickerAdapter as PickerModelAdapterStore).ItemClick += OnPickerItemClick;
                mPickerRecyclerView.SetAdapter(mPickerAdapter);
                // The picker list is raised above sibling views and scrolled so that the
                // preselected entry is visible.
                mPickerRecyclerView.BringToFront();
                mPickerRecyclerView.GetLayoutManager().ScrollToPosition(pickerIndex);

            }
            catch { }
        }

        /// <summary>
        /// Only moves the highlight; nothing is applied until Done, which reads the adapter's
        /// SelectedItem.
        /// </summary>
        private void OnPickerItemClick(object sender, int position)
        {
            (mPickerAdapter as PickerModelAdapterStore).LastSelectedIndex = position;
            mPickerAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Applies a chosen store. It sets the location label by the same placeholder rules as
        /// LoadStores, but resolves the name against the current filteredStoreDetails before that
        /// is refreshed. It then fetches the chosen store's subtree.
        /// </summary>
        private bool UpdateStores(StoreModel storeModel, string locationName)
        {
            SelectedStore = storeModel;

            if (locationName != service.GetResourceValue(ALNERAService.EnumResourceLabels.selectStore.ToString()))
            {
                locationValueTv.Text = locationName;
            }
            else
            {
                if (SelectedStore.hierarchyID == defaultHierarchyID)
                {
                    if (AppSession.RequestCallback != null)
                        locationValueTv.Text = AppSession.RequestCallback.Client;
                }
                else
                {
                    var parentModel = filteredStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                    if (parentModel != null)
                    {
                        locationValueTv.Text = parentModel.hierarchyName;
                    }
                }
            }

            // This fetch runs synchronously on the UI thread; if the result fails validation, the
            // method returns false without touching the picker lists.
            filteredStoreDetails = service.GetHierarchyStores(AppSession.User, storeModel.hierarchyID);

            if (!service.ValidateObject(filteredStoreDetails, this))
                return false;

            // Only levels deeper than the chosen one (higher level IDs) are refilled from its
            // subtree; the chosen level and those above keep their lists. E.g. choosing a level-2
            // store leaves levels 1 and 2 unchanged and refills level 3 and up.
            foreach (var level in storeLevels)
            {
                var currentStores = new List<StoreModel>();
                if (SelectedStore.levelID < level)
                {
                    currentStores = filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                    filteredDictionary[level.ToString()] = currentStores;
                }

            }
            return filteredStoreDetails.IsValid;
        }

        /// <summary>
        /// Narrows the picker lists around the starting store: every level other than the store's
        /// own lists only the stores returned for its subtree. Nothing changes when parentModel is
        /// null.
        /// </summary>
        private void UpdateStoreInitial(StoreModel parentModel)
        {
            if (parentModel != null)
            {
                // Two more service calls on the UI thread: the parent's subtree, and the whole
                // hierarchy again.
                var stores = service.GetHierarchyStores(AppSession.User, parentModel.hierarchyID);
                var overallStoresModel = service.GetHierarchyStores(AppSession.User, 0);
                foreach (var level in storeLevels)
                {
                    var currentStores = new List<StoreModel>();




                    if (level == parentModel.levelID)
                    {
                        //If Level= parent level then update with the overall stores of that level

                        currentStores = overallStoresModel.Stores.Where(row => row.levelID == level).ToList();

                    }
                    else
                    {
                        currentStores = stores.Stores.Where(row => row.levelID == level).ToList();
                    }
                    filteredDictionary[level.ToString()] = currentStores;
                }
            }
        }

        /// <summary>
        /// The yesterday and same-day buttons use left and right frame drawables for their selected
        /// and unselected states and ignore the colour; any other button, here the last-week tab,
        /// is filled with the colour. E.g. selecting tab 2 paints it Rgb(31, 73, 125), and the
        /// other two get their unselected frames.
        /// </summary>
        private void ChangeTabBackgroundColor(Button button, Color color, bool isSelected)
        {
            switch (button.Id)
            {
                case Resource.Id.yesterdayButton:
                    if (isSelected)
                        button.Background = Resources.GetDrawable(Resource.Mipmap.leftframeselected);
                    else
                        button.Background = Resources.GetDrawable(Resource.Mipmap.leftframe);
                    break;
                case Resource.Id.thisDayButton:
                    if (isSelected)
                        button.Background = Resources.GetDrawable(Resource.Mipmap.rightframeselected);
                    else
                        button.Background = Resources.GetDrawable(Resource.Mipmap.rightframe);
                    break;
                default:
                    button.SetBackgroundColor(color);
                    break;
            }
        }

        /// <summary>
        /// Fetches status for storeId and redraws the given tab only when the status passes
        /// ValidateObject. It returns the status's IsValid so that callers can decide whether to go
        /// on.
        /// </summary>
        private bool LoadDetails(ALNERAService.EnumResourceLabels TabName, int storeId)
        {
            statusDetails = service.GetYesterdaysStatus(AppSession.User, storeId);
            if (service.ValidateObject(statusDetails, this))
            {
                LoadStatus(TabName);
            }
            return statusDetails.IsValid;
        }

        /// <summary>
        /// Parses the date with DateTime.Parse and takes the English weekday name of its DayOfWeek.
        /// That name is mapped through the upper-case resource label of the same name to a
        /// localized name, e.g. "Monday" matches MONDAY. If no label matches, the English name is
        /// returned unchanged.
        /// </summary>
        private string GetDayFromDateString(string dateString)
        {
            var day = DateTime.Parse(dateString).DayOfWeek.ToString();
            if (day.ToUpper() == ALNERAService.EnumResourceLabels.SUNDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.SUNDAY.ToString());
            else if (day.ToUpper() == ALNERAService.EnumResourceLabels.MONDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.MONDAY.ToString());
            else if (day.ToUpper() == ALNERAService.EnumResourceLabels.TUESDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.TUESDAY.ToString());
            else if (day.ToUpper() == ALNERAService.EnumResourceLabels.WEDNESDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.WEDNESDAY.ToString());
            else if (day.ToUpper() == ALNERAService.EnumResourceLabels.THURSDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.THURSDAY.ToString());
            else if (day.ToUpper() == ALNERAService.EnumResourceLabels.FRIDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.FRIDAY.ToString());
            else if (day.ToUpper() == ALNERAService.EnumResourceLabels.SATURDAY.ToString())
                day = service.GetResourceValue(ALNERAService.EnumResourceLabels.SATURDAY.ToString());
            return day;
        }

        /// <summary>
        /// Fills the three bubbles with one page of the tab's measures from the cached
        /// statusDetails; nothing changes when the list is empty or the preferred measure count is
        /// not positive. Because it is async void, callers do not wait for the image downloads, and
        /// each bubble's texts are set only after its image has loaded.
        /// </summary>
        private async void LoadStatus(ALNERAService.EnumResourceLabels TabName)
        {
            try
            {
                int measureViewCount = 3;
                CurrentTabName = TabName;
                // Any earlier await has already switched views, so an empty result leaves the
                // previous page showing.
                if (statusDetails.StatusList != null && statusDetails.StatusList.Count > 0 && AppSession.User.PreferredSelectedMeasure > 0)
                {
                    var statusList = statusDetails.StatusList.Where(i => i.name == TabName.ToString()).ToList();

                    // Pages hold three measures each. With 7 preferred measures, pageCount =
                    // ceil(7/3) = 3; on the last page (CurrentPageNumber 2) loopCount = 7 % 3 = 1
                    // and startCount = 6, so only the first bubble is filled. With 6 measures the
                    // last page gets loopCount 3, and every earlier page always gets 3.
                    double pageCount = Math.Ceiling((double)AppSession.User.PreferredSelectedMeasure / measureViewCount);
                    TotalPageNumber = Convert.ToInt32(pageCount);
                    int loopCount = TotalPageNumber - 1 == CurrentPageNumber ? AppSession.User.PreferredSelectedMeasure % measureViewCount == 0 ? measureViewCount : AppSession.User.PreferredSelectedMeasure % measureViewCount : measureViewCount;
                    // Index of this page's first measure in the tab's filtered list.
                    int startCount = CurrentPageNumber * measureViewCount;
                    if (statusList.Count > 0)
                    {
                        if ((AppSession.User.PreferredSelectedMeasure > 0 || AppSession.User.PreferredSelectedMeasure == -1))
                        {
                            await ALNERA.Android.Common.DownloadManager.FromUrlImage(statusList[startCount].imageurl, imageView1);
                            tvheading1.Text = statusList[startCount].measuretext;
                            tvvalue1.Text = statusList[startCount].measurevalue;
                            // Yesterday shows its single date, while the two comparison tabs show
                            // "start vs end" and take the weekday from the end date.
                            if (TabName == ALNERAService.EnumResourceLabels.yesterday)
                            {
                                datevalueTv.Text = statusList[startCount].sdate;
                                dayValueTv.Text = GetDayFromDateString(statusList[startCount].sdate);
                            }
                            else if (TabName == ALNERAService.EnumResourceLabels.lastWeek || TabName == ALNERAService.EnumResourceLabels.sameDayLastWeek)
                            {
                                datevalueTv.Text = statusList[startCount].sdate + " vs " + statusList[startCount].edate;
                                dayValueTv.Text = GetDayFromDateString(statusList[startCount].edate);
                            }
                        }
                    }
                    if (loopCount > 1)
                    {
                        await ALNERA.Android.Common.DownloadManager.FromUrlImage(statusList[startCount + 1].imageurl, imageView2);
                        tvheading2.Text = statusList[startCount + 1].measuretext;
                        tvvalue2.Text = statusList[startCount + 1].measurevalue;
                    }
                    else
                    {
                        // Unused bubbles on a short last page are blanked so that values from an
                        // earlier page do not remain on screen.
                        tvheading2.Text = string.Empty;
                        tvvalue2.Text = string.Empty;
                        imageView2.SetImageDrawable(null);
                    }
                    if (loopCount > 2)
                    {
                        await ALNERA.Android.Common.DownloadManager.FromUrlImage(statusList[startCount + 2].imageurl, imageView3);
                        tvheading3.Text = statusList[startCount + 2].measuretext;
                        tvvalue3.Text = statusList[startCount + 2].measurevalue;
                    }
                    else
                    {
                        tvheading3.Text = string.Empty;
                        tvvalue3.Text = string.Empty;
                        imageView3.SetImageDrawable(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from an image download or from parsing a date in
                // GetDayFromDateString, is shown as an alert with its message.
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Applies the picker choice to the row at pickerSelection. If the placeholder entry was
        /// picked, the nearest earlier row holding a real store supplies the hierarchyID and
        /// location name; when there is none, root ID 1 is used.
        /// </summary>
        private void PickerDoneButtonPressed()
        {
            try
            {
                string locationName = (mPickerAdapter as PickerModelAdapterStore).SelectedItem.hierarchyName;
                var selectedItem = (mPickerAdapter as PickerModelAdapterStore).SelectedItem;
                if ((mPickerAdapter as PickerModelAdapterStore).SelectedItem.hierarchyName == service.GetResourceValue(ALNERAService.EnumResourceLabels.selectStore.ToString()))
                {
                    if (dictionary.ContainsKey(Convert.ToString(pickerSelection - 1)))
                    {
                        int i = pickerSelection - 1;
                        bool found = false;
                        // Walks rows from pickerSelection-1 down to 0. E.g. row 0 holds a real
                        // store with ID 5, row 1 holds the placeholder, and the placeholder is
                        // picked for row 2. Then i=1 sets the default ID, i=0 finds the store and
                        // copies ID 5 and its name, and setting i to 0 before the decrement ends
                        // the loop.
                        while (i >= 0)
                        {
                            if (dictionary[i.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.selectStore.ToString()))
                            {
                                found = true;
                                selectedItem.hierarchyID = dictionary[i.ToString()].hierarchyID;

                                locationName = dictionary[i.ToString()].hierarchyName;
                                i = 0;
                            }
                            i--;
                            if (found == false)
                            {
                                selectedItem.hierarchyID = defaultHierarchyID;
                            }
                        }

                    }
                    else
                    {
                        // When there is no earlier row, as for row 0, the root hierarchy is used.
                        selectedItem.hierarchyID = defaultHierarchyID;
                    }
                }

                // The session and stored preferences are updated only when the subtree for the
                // choice has loaded and validated.
                if (UpdateStores(selectedItem, locationName))
                {
                    //sharedPreference save
                    AppSession.User.StoreId = selectedItem.hierarchyID;
                    AppSession.User.LevelId = selectedItem.levelID;

                    // Both IDs are written as strings to the app's private preferences, each with
                    // its own edit and commit.
                    var prefs = GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
                    prefs.Edit().PutString("StoreId", selectedItem.hierarchyID.ToString()).Commit();
                    prefs.Edit().PutString("LevelId", selectedItem.levelID.ToString()).Commit();
                    // The chosen store replaces this row's entry, and every later row is reset to
                    // the placeholder name because deeper choices no longer belong to the new
                    // subtree; a row not yet in dictionary is added instead. The reset loop relies
                    // on keys running from 0 to Count-1.
                    var pickerKey = pickerSelection.ToString();
                    if (dictionary.ContainsKey(pickerKey))
                    {
                        dictionary[pickerKey] = (mPickerAdapter as PickerModelAdapterStore).SelectedItem;
                        for (int i = pickerSelection + 1; i < dictionary.Count; i++)
                        {
                            dictionary[i.ToString()].hierarchyName = service.GetResourceValue(ALNERAService.EnumResourceLabels.selectStore.ToString());
                        }
                    }
                    else
                    {
                        dictionary.Add(pickerKey, (mPickerAdapter as PickerModelAdapterStore).SelectedItem);
                    }

                    // Redraws the rows, then fetches and shows the status for the new hierarchy on
                    // the current tab.
                    mAdapter.NotifyDataSetChanged();
                    LoadDetails(CurrentTabName, selectedItem.hierarchyID);
                }
            }
            catch (Exception ex)
            {
                // Any failure while applying the choice is reported as an alert, and the Done
                // handler then hides the picker.
                new AlertService().ShowAlert(ex.Message, this);
            }
        }
        #endregion

    }
}
