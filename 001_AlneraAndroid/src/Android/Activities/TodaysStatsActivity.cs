/*
 * Shows today's traffic figures for the user's store on a landscape screen and can read the top
 * figure aloud with text-to-speech. Each resume starts a background thread that fetches the
 * figures from the UI service. Back on the UI thread it fills the header labels, the measure list
 * and its horizontal header strip, then switches between the data views and a no-data message. The
 * first completed load after creation builds a spoken sentence from the displayed location and
 * value. That sentence is spoken at once when an assistant request is pending and the speech
 * engine is ready; otherwise OnInit speaks it later. Pausing stops any speech and records that, so
 * OnStart can replay the sentence.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Speech.Tts;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static ALNERA.Services.ALNERAService;

namespace ALNERA.Android.Activities
{
    /// <summary>
    /// Landscape is fixed here, and the activity itself receives the speech engine's init result.
    /// </summary>
    [Activity(Label = "TodaysStatsActivity", ScreenOrientation = ScreenOrientation.Landscape)]
    public class TodaysStatsActivity : ALNERACompatActivity, TextToSpeech.IOnInitListener
    {
        #region Fields
        RecyclerView.LayoutManager mLayoutManagerTodaysStats;
        IUIService uiService;
        IAlertService alertService;
        /// <summary>
        /// Replaced on the worker thread by each fetch and then read on the UI thread; every loader
        /// below reads this field rather than taking a parameter.
        /// </summary>
        TodaysStatsDetails TodaysStatsDetails;
        RecyclerView mTodaysStatsRecyclerView;
        StoreModel SelectedStore { get; set; }
        ImageView imageViewToday;
        TextView trafficTopMeasureName;
        TextView trafficTopMeasureValue;
        TextView trafficLastHour;
        TextView noDataMessageLbl;
        TextView locationFooterHeader;
        TextView dayFooterHeader;
        TodaysStatsAdapter adapterTodaysStats;
        ScrollView scrollView;
        const int defaultHierarchyID = 1;
        LinearLayout topbuttonContinerView;
        TextView locationFooterValue;
        Button filterButton;
        Button refreshButton;
        RecyclerView headerRecyclerView;
        /// <summary>
        /// Language passed to the speech engine after a successful init; it is the device default
        /// captured when the activity is constructed.
        /// </summary>
        Java.Util.Locale lang = Java.Util.Locale.Default;
        /// <summary>
        /// Null until the first load completes in OnResume, so OnInit skips speaking if the engine
        /// finishes initialising first.
        /// </summary>
        string VoiceResponse;
        /// <summary>
        /// Set by OnPause only when speech was actually cut off, so OnStart replays the sentence
        /// once.
        /// </summary>
        bool isVoiceStopped;
        /// <summary>
        /// True from OnCreate until the first load completes, so the sentence is built once per
        /// activity instance even though every resume reloads the figures.
        /// </summary>
        bool isVoiceCompletedOnce;
        /// <summary>
        /// Set only by a successful speech init; OnResume speaks only when this is true.
        /// </summary>
        bool isVoiceReady;
        #endregion Fields

        #region Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Turns the screen on when the activity is shown and hides the status bar.
            Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.Fullscreen);
            base.OnCreate(savedInstanceState);
            #region Stats
            isVoiceCompletedOnce = true;
            isVoiceStopped = false;
            // No data is loaded here; OnResume starts the first fetch.
            InitializeView();
            #endregion Stats
        }

        protected override void OnPause()
        {
            if (textToSpeech.IsSpeaking)
            {
                isVoiceStopped = textToSpeech.IsSpeaking;
                textToSpeech.Stop();
            }
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // Speech is stopped only when the activity is really finishing, not when it is
            // destroyed for a configuration change.
            if (textToSpeech.IsSpeaking && IsFinishing)
            {
                textToSpeech.Stop();
            }
            base.OnDestroy();
        }

        void TextToSpeech.IOnInitListener.OnInit(OperationResult status)
        {
            // On an init error the default locale is still set, but isVoiceReady stays false, so
            // OnResume will not speak.
            if (status == OperationResult.Error)
            {
                textToSpeech.SetLanguage(Java.Util.Locale.Default);
            }

            if (status == OperationResult.Success)
            {
                textToSpeech.SetLanguage(lang);
                isVoiceReady = true;
                // Covers the engine finishing after the first load: the sentence built then is
                // spoken now, and the pending assistant request is cleared so it is not spoken a
                // second time.
                if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem) && VoiceResponse != null)
                {
                    speak(VoiceResponse);
                    App.GoogleAssitantMenuItem = string.Empty;
                }
            }
        }

        private void InitializeView()
        {
            // Services and an empty details object exist before any fetch, so the catch in
            // TodaysProgressing can read IsValid even when no fetch has finished yet.
            TodaysStatsDetails = new TodaysStatsDetails();
            uiService = new UIService();
            alertService = new AlertService();
            var linearLayout = (FrameLayout)FindViewById(Resource.Id.linearLayoutContent);
            // The stats layout is inflated into the base content frame; DeclareControls must run
            // after this, because its view lookups need the inflated views.
            LayoutInflater.Inflate(Resource.Layout.layoutTodaysStats, linearLayout);
            LoadFilterControlDetails(this);
            DeclareControls();
        }

        public override void LoadFilterControlDetails(Activity childActivity)
        {
            base.LoadFilterControlDetails(childActivity);
        }

        #region Widget
        /// <summary>
        /// Fetches the figures off the UI thread behind a modal spinner, then renders them on the
        /// UI thread. The loaded callback runs only after a render that did not throw, and the
        /// dialog is dismissed on both paths.
        /// </summary>
        private void TodaysProgressing(Action loaded = null)
        {
            var progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            new Thread(new ThreadStart(delegate ()
            {
                // Only the fetch and the assignment happen on this plain thread; all view work is
                // posted back below.
                TodaysStatsDetails = uiService.GetTodaysStatsDetails(AppSession.User, AppSession.User.StoreId);
                RunOnUiThread(() =>
                {
                    try
                    {
                        // LoadDetails renders the list through LoadStatus, then
                        // LoadTodaysStatsDetails sets the footer and switches visibility.
                        LoadDetails(AppSession.User.StoreId);
                        LoadTodaysStatsDetails();                      
                        loaded?.Invoke();
                        progressDialog.Dismiss();
                    }
                    catch (Exception ex)
                    {
                        progressDialog.Dismiss();
                        // a load that failed has shown its own message
                        if (TodaysStatsDetails.IsValid)
                            alertService.ShowAlert(ex.Message, this);
                    }
                });
            })).Start();
        }

        void DeclareControls()
        {
            topbuttonContinerView = FindViewById<LinearLayout>(Resource.Id.topbuttonContiner);
            filterButton = FindViewById<Button>(Resource.Id.filterButton);
            refreshButton = FindViewById<Button>(Resource.Id.refreshButton);
            imageViewToday = FindViewById<ImageView>(Resource.Id.imageViewToday);
            imageViewToday.SetImageResource(Resource.Drawable.todaysStats64);
            trafficTopMeasureName = FindViewById<TextView>(Resource.Id.trafficTopMeasureName);
            trafficTopMeasureValue = FindViewById<TextView>(Resource.Id.trafficTopMeasureValue);
            trafficLastHour = FindViewById<TextView>(Resource.Id.trafficMeasureHour);
            noDataMessageLbl = FindViewById<TextView>(Resource.Id.noDataMessageLbl);
            mTodaysStatsRecyclerView = FindViewById<RecyclerView>(Resource.Id.mtodaysStatsRecyclerView);
            // The list gets a vertical linear layout manager here, before any adapter is set in
            // LoadStatus.
            mLayoutManagerTodaysStats = new LinearLayoutManager(this);
            mTodaysStatsRecyclerView.SetLayoutManager(mLayoutManagerTodaysStats);
            scrollView = FindViewById<ScrollView>(Resource.Id.trafficMeasuresScrollView);

            locationFooterValue = FindViewById<TextView>(Resource.Id.locationFooterValue);
            locationFooterHeader = FindViewById<TextView>(Resource.Id.locationFooterHeader);
            dayFooterHeader = FindViewById<TextView>(Resource.Id.dayFooterHeader);

            #region Header
            // Captions come from the resource lookup by enum name, with a colon separator
            // appended.
            locationFooterHeader.Text = uiService.GetResourceValue(EnumResourceLabels.Location.ToString()) + " : ";
            dayFooterHeader.Text = uiService.GetResourceValue(EnumResourceLabels.Day.ToString()) + "  : ";

            // Refresh repeats the full fetch but passes no callback, so the spoken sentence is not
            // rebuilt.
            refreshButton.Click += (sender, e) =>
            {
                TodaysProgressing();
            };

            // Follows the user's filter setting, read once when the views are set up.
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;

            #endregion Header

        }

        /// <summary>
        /// Maps a column number to a sheet column letter for the given row: 1 gives A, and every
        /// other value, 2 included, gives B. For example (5, 1) returns A5 and (5, 7) returns B5.
        /// </summary>
        private string GetCellAddress(int currentRow, int endColumn)
        {
            switch (endColumn)
            {
                case 1:
                    return "A" + currentRow;
                case 2:
                    return "B" + currentRow;
                default:
                    return "B" + currentRow;

            }


        }
        /// <summary>
        /// Renders only when the service's validation of the details passes, and returns the
        /// details' own validity flag either way; TodaysProgressing ignores the result.
        /// </summary>
        private bool LoadDetails(int storeId)
        {
            if (uiService.ValidateObject(TodaysStatsDetails, this))
            {
                LoadStatus();
            }
            return TodaysStatsDetails.IsValid;
        }
        #endregion


        async void LoadStatus()
        {

            // LoadDetails calls this from the UI thread, so the lambda runs right away up to its
            // delay.
            RunOnUiThread(async () =>
            {
                try
                {
                    if (uiService.ValidateObject(TodaysStatsDetails, this))
                    {
                        TextView traffic_Measure = FindViewById<TextView>(Resource.Id.traffic_Measure);
                        TextView traffic_Measure_Value = FindViewById<TextView>(Resource.Id.traffic_Measure_Value);
                        trafficTopMeasureName.Text = uiService.GetResourceValue(EnumResourceLabels.TopTraffic.ToString());
                        // With an empty header list the value, and the last-hour part below, fall
                        // back to empty strings instead of indexing.
                        trafficTopMeasureValue.Text = TodaysStatsDetails.nearTimeHeader.Count > 0 ? TodaysStatsDetails.nearTimeHeader[0].value : string.Empty;
                        // Example: with a lastHour of 14:00 the label reads today's date as
                        // dd/MM/yyyy, then the last-hour caption, then 14:00, separated by spaces.
                        trafficLastHour.Text = string.Format("{0} {1} {2}",
                            DateTime.Now.ToString("dd/MM/yyyy"),
                            uiService.GetResourceValue(EnumResourceLabels.LastHour.ToString()),
                            TodaysStatsDetails.nearTimeHeader.Count > 0 ? TodaysStatsDetails.nearTimeHeader[0].lastHour : string.Empty);
                        traffic_Measure.Text = uiService.GetResourceValue(EnumResourceLabels.Measure.ToString());
                        traffic_Measure_Value.Text = uiService.GetResourceValue(EnumResourceLabels.TopTraffic.ToString());

                        // The list and, further down, the header strip are both stored on the
                        // shared offset instance that is also passed to the adapter.
                        RecyclerviewOffSet offSet = RecyclerviewOffSet.Instance;
                        offSet.recyclerView = mTodaysStatsRecyclerView;

                        // A new adapter is created on every load, sized by the number of measure
                        // rows.
                        adapterTodaysStats = new TodaysStatsAdapter("TodaysStats", TodaysStatsDetails.nearTimeMeasure.Count, TodaysStatsDetails, this, offSet);
                        mTodaysStatsRecyclerView.SetAdapter(adapterTodaysStats);
                        mTodaysStatsRecyclerView.RefreshDrawableState();

                        headerRecyclerView = FindViewById<RecyclerView>(Resource.Id.horizotalScrollHeader);
                        LinearLayoutManager horizontalLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                        headerRecyclerView.SetLayoutManager(horizontalLayoutManager);
                        headerRecyclerView.Focusable = false;
                        List<string> attributes = new List<string>();
                        attributes.Add(uiService.GetResourceValue(EnumResourceLabels.Measure.ToString()));
                        attributes.Add(uiService.GetResourceValue(EnumResourceLabels.TopTraffic.ToString()));
                        // The header strip gets two captions: the measure label and the top
                        // traffic label.
                        TodaysStatsHorizotalAdapter todaysStatsHorizotalAdapter = new TodaysStatsHorizotalAdapter(attributes, 0, true);
                        headerRecyclerView.SetAdapter(todaysStatsHorizotalAdapter);
                        // Existing listeners are cleared first, so repeated loads do not add one
                        // more scroll listener each time.
                        headerRecyclerView.ClearOnScrollListeners();
                        headerRecyclerView.AddOnScrollListener(new CustomScrollTodaysStatsListener());
                        offSet.headerRecyclerView = headerRecyclerView;
                        headerRecyclerView.HorizontalScrollBarEnabled = false;
                        // Scrolling back to the top waits 400 ms, until after the new adapters
                        // have been set.
                        await Task.Delay(400);
                        scrollView.FullScroll(FocusSearchDirection.Up);

                    }
                }
                catch (Exception exp)
                {
                    alertService.ShowAlert(exp.Message, this);
                }
            });
        }


        protected override void OnStart()
        {
            // The flag is cleared after the replay, so a later start does not speak the sentence
            // again.
            if (isVoiceStopped && !string.IsNullOrEmpty(VoiceResponse))
            {
                speak(VoiceResponse);
                isVoiceStopped = false;
            }
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                // the spoken text is built once the figures have arrived
                TodaysProgressing(() =>
                {
                    if (isVoiceCompletedOnce)
                    {

                        // Example: empty value text gives None, so the sentence becomes Todays
                        // Stats for, the location, then Traffic is None.
                        string measureValue = trafficTopMeasureValue.Text.Length > 0 ? trafficTopMeasureValue.Text : "None";
                        VoiceResponse = "Todays Stats for " + locationFooterValue.Text + "  Traffic is " + measureValue;
                        // Speaks now only if the engine is ready; otherwise OnInit speaks it after
                        // a successful init.
                        if (!string.IsNullOrEmpty(App.GoogleAssitantMenuItem) && isVoiceReady)
                        {
                            speak(VoiceResponse);
                            App.GoogleAssitantMenuItem = string.Empty;
                        }
                        // Later resumes reload the figures but keep the first sentence.
                        isVoiceCompletedOnce = false;
                    }
                });
            }
            catch (Exception exp) { }


        }

        /// <summary>
        /// Runs after a store is chosen and fetches the figures again after the base handling; the
        /// fetch still reads the store id from the session user.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            base.LoadStoreDetails(storeModel);
            TodaysProgressing();
        }

        /// <summary>
        /// Fills the location footer and shows either the data views or the no-data message, chosen
        /// by the first header item's row count.
        /// </summary>
        private void LoadTodaysStatsDetails()
        {
            // Location is the preferred name whose ShowOrder is 1, or empty when no name has that
            // order.
            string locationValue = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault()?.Name ?? string.Empty;
            locationFooterValue.Text = locationValue;
            // A row count above zero shows the data views; zero or less hides them and shows the
            // header's no-data text.
            if (TodaysStatsDetails.nearTimeHeader[0].hasRows > 0)
            {
                trafficLastHour.Visibility = ViewStates.Visible;
                imageViewToday.Visibility = ViewStates.Visible;
                trafficTopMeasureName.Visibility = ViewStates.Visible;
                trafficTopMeasureValue.Visibility = ViewStates.Visible;
                scrollView.Visibility = ViewStates.Visible;
                noDataMessageLbl.Visibility = ViewStates.Visible;
                scrollView.Visibility = ViewStates.Visible;
                refreshButton.Visibility = ViewStates.Visible;
                // The no-data label ends up invisible and empty when rows exist.
                noDataMessageLbl.Visibility = ViewStates.Invisible;
                noDataMessageLbl.Text = "";
            }
            else
            {
                // Invisible rather than Gone, so the hidden views keep their layout space.
                trafficLastHour.Visibility = ViewStates.Invisible;
                imageViewToday.Visibility = ViewStates.Invisible;
                trafficTopMeasureName.Visibility = ViewStates.Invisible;
                trafficTopMeasureValue.Visibility = ViewStates.Invisible;
                scrollView.Visibility = ViewStates.Invisible;
                noDataMessageLbl.Visibility = ViewStates.Invisible;
                scrollView.Visibility = ViewStates.Invisible;
                refreshButton.Visibility = ViewStates.Invisible;
                // The no-data label ends up visible, showing the message supplied with the header.
                noDataMessageLbl.Visibility = ViewStates.Visible;
                noDataMessageLbl.Text = TodaysStatsDetails.nearTimeHeader[0].noDataMessage;
            }
        }
        #endregion Methods
    }
}
