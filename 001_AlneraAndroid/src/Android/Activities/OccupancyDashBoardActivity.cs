/*
 * Shows a live occupancy dashboard for the signed-in user's store, one zone at a time.
 * GetZonesList decides whether the page is shown and picks the first zone, and SetZoneCode writes
 * the current zone's code into AppSession.User.zoneCode. LoadDetails then fetches that zone's
 * occupancy and hands the result to LoadStatus and LoadoccupansiDetails, which update the views on
 * the UI thread. Arrows, swipes, chart taps, the refresh button, OnResume and a 15-second timer
 * all re-enter LoadDetails. LoadDetails is serialized and stops the timer on entry, restarting it
 * only after a load that returns header rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using ALNERA.Services.Common;
using static ALNERA.Services.ALNERAService;
using Microcharts;

namespace ALNERA.Android.Activities
{
    /// <summary>
    /// Locked to portrait; the layout is inflated into the base activity's content_frame rather
    /// than set as the whole content view.
    /// </summary>
    [Activity(Label = "OccupancyDashBoardActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OccupancyDashBoardActivity : ALNERACompatActivity
    {
        #region Properties
        StoreModel SelectedStore { get; set; }

        private IUIService uiService;
        private IAlertService alertService;

        /// <summary>
        /// Most recent occupancy response; each LoadDetails call replaces it and LoadStatus reads
        /// it later on the UI thread.
        /// </summary>
        private OccupansiDetails occupansiDetails;
        /// <summary>
        /// One-based position of the displayed zone, matched against Zone.OrdId in SetZoneCode; the
        /// arrow and swipe handlers keep it within 1..TotalZones.
        /// </summary>
        private int CurrentOrdNo { get; set; }
        /// <summary>
        /// Number of zones from GetZonesList; LoadDetails sets it to 0 when the server hides the
        /// page, and LoadoccupansiDetails uses it to choose which arrows to show.
        /// </summary>
        private int TotalZones { get; set; }
        /// <summary>
        /// Assigned only when the zone with OrdId 1 allows the page, so after a failed lookup it
        /// still holds the previous list.
        /// </summary>
        private ZoneDetails zoneList { get; set; }

        private string NoDataMesg { get; set; }
        /// <summary>
        /// Trimmed description of the first event, compared case-insensitively in
        /// LoadoccupansiDetails to choose the error, warning or information icon.
        /// </summary>
        private string evntDesc { get; set; }

        /// <summary>
        /// 1 shows the occupancy widgets and 0 shows the no-data message; GetZonesList,
        /// LoadDetails, LoadStatus and LoadStoreDetails all write it.
        /// </summary>
        private int showPageData { get; set; }

        /// <summary>
        /// Toggled between 0 and 1 by tapping the chart; at 1 each bar's value label shows its
        /// occupancy.
        /// </summary>
        private int ShowBarValue { get; set; }
        /// <summary>
        /// True only between StartTimer and the next stop; LoadDetails and OnPause check it before
        /// calling Stop, because timerOcc stays null until the first StartTimer.
        /// </summary>
        private bool timerRuns { get; set; }

        private ImageView imageViewToday;
        private ImageView imgRightArrow;
        private ImageView imgLeftArrow;
        private ImageView imgExclm;
        private ImageView imgCircle1;
        private ImageView imgOutCircle;

        private TextView occCountValue;
        private TextView trafficLastHour;
        private TextView noDataMessageLbl;
        private TextView eventDesc1;
        private TextView eventDesc2;
        private TextView eventDesc3;

        private TextView locationFooterHeader;
        private TextView dayFooterHeader;

        /// <summary>
        /// Serves as both the OrdId of the first zone and the ShowOrder of the footer's preferred
        /// hierarchy name.
        /// </summary>
        private const int defaultHierarchyID = 1;

        private LinearLayout topbuttonContinerView;
        private TextView locationFooterValue;

        private Button filterButton;
        private Button refreshButton;

        private LinearLayout parentLayout;
        /// <summary>
        /// Its Elapsed event fires on a thread-pool thread, so refreshZone and the LoadDetails it
        /// calls run off the UI thread.
        /// </summary>
        private System.Timers.Timer timerOcc;
        #endregion 
        #region Methods        
        /// <summary>
        /// This method will override base version
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the window opens full screen and turns the screen on.
            Window.AddFlags(WindowManagerFlags.Fullscreen |
                WindowManagerFlags.TurnScreenOn);

            base.OnCreate(savedInstanceState);            
            ShowBarValue = 0;
            timerRuns = false;

            // Created here because GetZonesList needs it before InitializeView runs.
            uiService = new UIService();
            CurrentOrdNo = 1;

            // Runs before the layout exists so that showPageData, TotalZones and the session zone
            // code are ready for the first render in InitializeView.
            GetZonesList();
            InitializeView();
        }

        /// <summary>
        /// This menthod is used to progress
        /// </summary>
        private void InitializeView()
        {
            // Empty placeholder until the first fetch; the occupancy data itself is loaded from
            // OnResume, which Android calls after OnCreate.
            occupansiDetails = new OccupansiDetails();
            uiService = new UIService();
            alertService = new AlertService();
            var parent = FindViewById<FrameLayout>(Resource.Id.content_frame);
            // Must come before DeclareControls, because every FindViewById below depends on the
            // inflated layout.
            LayoutInflater.Inflate(Resource.Layout.OccupancyDashboard, parent);

            DeclareControls();

            // Add filter control.
            LoadFilterControlDetails(this);

            // First render, which sets widget visibility from the showPageData value chosen by
            // GetZonesList.
            LoadoccupansiDetails();
        }

        /// <summary>
        /// This method is used to load controls
        /// </summary>
        public override void LoadFilterControlDetails(Activity childActivity)
        {
            // Delegates to the base class's occupancy-specific filter setup.
            base.LoadFilterControlOccDetails(childActivity);
        }

        /// <summary>
        /// This method is used to load controls declaration
        /// </summary>
        private void DeclareControls()
        {
            noDataMessageLbl = FindViewById<TextView>(Resource.Id.nodatamsg);
            topbuttonContinerView = FindViewById<LinearLayout>(Resource.Id.topButtonView);
            filterButton = FindViewById<Button>(Resource.Id.filterBtn);
            refreshButton = FindViewById<Button>(Resource.Id.refreshBtn);
            
            // Runs LoadDetails on a new thread so the fetch does not block the UI while the
            // spinner shows; the dismiss is posted back to the UI thread.
            refreshButton.Click += (sender, e) =>
            {
                ProgressDialog progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

                System.Threading.Thread thread = new System.Threading.Thread(() => {
                    LoadDetails();

                    RunOnUiThread(()=>{ progressDialog.Dismiss(); });
                });
                thread.Start();
                
            };


            Microcharts.Droid.ChartView chartView = FindViewById<Microcharts.Droid.ChartView>(Resource.Id.chartView);
            // Each tap toggles the bar value labels, and the chart is rebuilt by a full reload.
            chartView.Click += (sender, e) =>
            {
                ShowHideBarValue();
            };

            imgLeftArrow = FindViewById<ImageView>(Resource.Id.imgLeftArrow);
            imgLeftArrow.Click += (sender, e) =>
            {
                LeftArrowtRequest();
            };

            imgRightArrow = FindViewById<ImageView>(Resource.Id.imgRightArrow);
            imgRightArrow.Click += (sender, e) =>
            {
                RightArrowRequest();
            };

            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);


            // A left swipe moves to the next zone and a right swipe to the previous one; only
            // parentLayout receives the touch listener.
            GestureListener gsl = new GestureListener(this);

            gsl.swipeEvent += (sender, swipe) =>
            {
                if (swipe == SwipeDirection.Left)
                {                    
                    SwipeLeftRequest();
                }
                else if (swipe == SwipeDirection.Right)
                {
                    SwipeRightRequest();
                }
                    
            };
            parentLayout.SetOnTouchListener( new OnSwipeTouchListener(this,gsl));

            // The filter button is hidden entirely (Gone) for users whose filter data says not to
            // show it.
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;

            locationFooterHeader = FindViewById<TextView>(Resource.Id.location_header);
            dayFooterHeader = FindViewById<TextView>(Resource.Id.day_header);
            // Footer captions come from resource labels, with a colon appended.
            locationFooterHeader.Text = uiService.GetResourceValue(EnumResourceLabels.HierarchyLabelsSingular.ToString()) + " : ";
            dayFooterHeader.Text = uiService.GetResourceValue(EnumResourceLabels.DayFilterDefaultLabel.ToString()) + "  : ";
        }

        /// <summary>
        /// Method to load details; one load at a time, so that the timer is stopped and started by one thread
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void LoadDetails()
        {
            // Synchronized locks the instance, so loads from the refresh thread, the timer thread
            // and UI handlers run one at a time; the timer is stopped first so no tick starts
            // mid-load.
            if (timerRuns)
            {
                timerOcc.Stop();
                timerRuns = false;
            }
            // Fetches for whichever zone code SetZoneCode last stored in the session.
            occupansiDetails = uiService.GetOccupansiDetails(AppSession.User, AppSession.User.StoreId, AppSession.User.zoneCode);
            if (uiService.ValidateObject(occupansiDetails, this))
            {

                if (occupansiDetails != null)
                {
                    // With no header rows the timer is not restarted, so automatic refresh stops
                    // until a resume, manual refresh or zone change loads rows again.
                    if (occupansiDetails.occHeader.Count > 0)
                    {
                        NoDataMesg = occupansiDetails.occHeader[0].nODATAMESSAGE.ToString();
                        // The label is set on the UI thread because this method may run on a
                        // worker or timer thread.
                        RunOnUiThread(() => noDataMessageLbl.Text = NoDataMesg);
                        showPageData = occupansiDetails.occHeader[0].ShowPage;

                        // Clearing TotalZones stops the right arrow and left swipe from advancing
                        // until GetZonesList counts the zones again.
                        if(showPageData == 0)
                        {
                            TotalZones = 0;
                        }

                        // Both methods post work to the UI thread in this order, so LoadStatus can
                        // still set showPageData to 0 before LoadoccupansiDetails reads it.
                        LoadStatus();
                        LoadoccupansiDetails();
                        // timerRuns was cleared on entry, so every load that reaches here starts a
                        // new timer; each tick therefore stops its timer and creates the next one.
                        if (!timerRuns)
                        {
                            StartTimer();
                        }
                    }
                    else
                    {
                        showPageData = 0;
                        LoadoccupansiDetails();
                    }

                }
                else
                {
                    showPageData = 0;
                    LoadoccupansiDetails();
                }

            }
            else
            {
                // If the service rejects the response, showPageData keeps its previous value and
                // the views are redrawn in their previous state.
                LoadoccupansiDetails();
            }
        }

        /// <summary>
        /// This menthod is used to load status
        /// </summary>
        private void LoadStatus()
        {
            // Runs entirely on the UI thread because it writes to views; an exception, such as an
            // unparsable colour string, is shown as an alert rather than ending the activity.
            RunOnUiThread(() =>
            {
                try
                {
                    if (uiService.ValidateObject(occupansiDetails, this))
                    {

                        // The caller reaches here only with at least one header row, so index 0
                        // exists.
                        if (occupansiDetails.occHeader[0].ShowPage == 1)
                        {
                            occCountValue.Text = occupansiDetails.occHeader.Count > 0 ? occupansiDetails.occHeader[0].occupancy.ToString() : string.Empty;
                            trafficLastHour.Text = occupansiDetails.occHeader.Count > 0 ? occupansiDetails.occHeader[0].hierarchyName.ToString() + ", " + occupansiDetails.occHeader[0].zoneName : string.Empty;
                            eventDesc1.Text = occupansiDetails.occEvent.Count > 0 ? occupansiDetails.occEvent[0].eventMessage.ToString() : string.Empty;
                            evntDesc = occupansiDetails.occEvent.Count > 0 ? occupansiDetails.occEvent[0].description.Trim() : string.Empty;
                            eventDesc2.Text = occupansiDetails.occEvent.Count > 0 ? occupansiDetails.occEvent[0].eventCreated.ToString() : string.Empty;
                            eventDesc3.Text = occupansiDetails.occHeader.Count > 0 ? occupansiDetails.occHeader[0].countRefreshed.ToString() : string.Empty;

                            // Both circles have GradientDrawable backgrounds tinted with the
                            // header colour, which Color.ParseColor expects in a form such as
                            // #RRGGBB.
                            ImageView left = FindViewById<ImageView>(Resource.Id.imgCircle1);
                            var left_Drawable = (GradientDrawable)left.Background;
                            left_Drawable.SetColor(Color.ParseColor(occupansiDetails.occHeader[0].colour.ToString()));

                            ImageView out_circle = FindViewById<ImageView>(Resource.Id.imgOutCircle);
                            var left_Drawable_out = (GradientDrawable)out_circle.Background;
                            left_Drawable_out.SetColor(Color.ParseColor(occupansiDetails.occHeader[0].colour.ToString()));

                            BindChart(occupansiDetails);
                        }
                        else
                        {
                            // The header hides the page, and the LoadoccupansiDetails call posted
                            // after this callback then shows the no-data state.
                            showPageData = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    alertService.ShowAlert(ex.Message, this);
                }
            });
        }

        /// <summary>
        /// Every resume reloads the current zone, which also restarts the refresh timer when data
        /// arrives.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                LoadDetails();
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Stops automatic refresh while the activity is not in the foreground.
        /// </summary>
        protected override void OnPause()
        {
            if (timerRuns)
            {
                timerOcc.Stop();
                timerRuns = false;
            }
            base.OnPause();
        }

        /// <summary>
        /// This method is used to load all store details into the app.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            // A store change resets the page state, rebuilds the zone list and session zone code
            // for the new store, then fetches.
            base.LoadStoreDetailsOcc(storeModel);
            showPageData = 0;
            GetZonesList();
            LoadDetails();
            LoadoccupansiDetails();
        }

        /// <summary>
        /// This method is used to load occupancy details into the view.
        /// </summary>
        private void LoadoccupansiDetails()
        {
            // Re-finds the views and stores them in fields that LoadStatus writes to, so
            // LoadStatus depends on this method having run once; InitializeView makes sure of
            // that.
            RunOnUiThread(() =>
            {
                imageViewToday = FindViewById<ImageView>(Resource.Id.imageViewToday);
                ImageView left = FindViewById<ImageView>(Resource.Id.imgCircle1);

                ImageView out_circle = FindViewById<ImageView>(Resource.Id.imgOutCircle);

                imgRightArrow = FindViewById<ImageView>(Resource.Id.imgRightArrow);
                // Arrow images are reset on every render; visibility is decided below.
                imgRightArrow.SetImageResource(Resource.Drawable.withouthboolders);

                imgLeftArrow = FindViewById<ImageView>(Resource.Id.imgLeftArrow);
                imgLeftArrow.SetImageResource(Resource.Drawable.withouthboolders_left);

                imgExclm = FindViewById<ImageView>(Resource.Id.imgExclm);

                Microcharts.Droid.ChartView chartView = FindViewById<Microcharts.Droid.ChartView>(Resource.Id.chartView);
                occCountValue = FindViewById<TextView>(Resource.Id.occupancy_value);
                trafficLastHour = FindViewById<TextView>(Resource.Id.last_hour_traffic);
                eventDesc1 = FindViewById<TextView>(Resource.Id.event_desc1);
                eventDesc2 = FindViewById<TextView>(Resource.Id.event_desc2);
                eventDesc3 = FindViewById<TextView>(Resource.Id.event_desc3);

                // The footer shows the preferred name whose ShowOrder is 1, or nothing if there is
                // none.
                var result = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == defaultHierarchyID).FirstOrDefault();
                var footerHierarchydescription = result != null ? result.Name : string.Empty;

                locationFooterValue = FindViewById<TextView>(Resource.Id.location_value);
                locationFooterValue.Text = footerHierarchydescription;
                
               

                if (showPageData == 0)
                {
                    trafficLastHour.Visibility = ViewStates.Invisible;
                    chartView.Visibility = ViewStates.Gone;
                    occCountValue.Visibility = ViewStates.Invisible;
                    refreshButton.Visibility = ViewStates.Invisible;
                    // Falls back to a prompt when the server sent no no-data message.
                    if(noDataMessageLbl.Text.Trim()=="")
                    {
                        noDataMessageLbl.Text = "Select a store/zone";
                    }
                    noDataMessageLbl.Visibility = ViewStates.Visible;

                    imgLeftArrow.Visibility = ViewStates.Invisible;
                    imgRightArrow.Visibility = ViewStates.Invisible;
                    imgExclm.Visibility = ViewStates.Invisible;
                    left.Visibility = ViewStates.Invisible;
                    out_circle.Visibility = ViewStates.Invisible;
                    imgExclm.Visibility = ViewStates.Invisible;
                    eventDesc1.Visibility = ViewStates.Invisible;
                    eventDesc2.Visibility = ViewStates.Invisible;
                    eventDesc3.Visibility = ViewStates.Invisible;
                }
                else
                {                    
                    imgExclm.Visibility = ViewStates.Visible;
                    // evntDesc stays null until LoadStatus first shows a page; until then the icon
                    // remains visible with its layout image.
                    if (evntDesc != null)
                    {
                        if (evntDesc.ToLower() == "error")
                        {
                            imgExclm.SetImageResource(Resource.Drawable.error);
                        }
                        else if (evntDesc.ToLower() == "warning")
                        {
                            imgExclm.SetImageResource(Resource.Drawable.warning);
                        }
                        else if (evntDesc.ToLower() == "information")
                        {
                            imgExclm.SetImageResource(Resource.Drawable.information);
                        }
                        else 
                        {
                            imgExclm.Visibility = ViewStates.Invisible;
                        }
                    }

                    trafficLastHour.Visibility = ViewStates.Visible;
                    chartView.Visibility = ViewStates.Visible;
                    occCountValue.Visibility = ViewStates.Visible;
                    refreshButton.Visibility = ViewStates.Visible;
                    noDataMessageLbl.Visibility = ViewStates.Gone;
                    imgLeftArrow.Visibility = ViewStates.Visible;
                    imgRightArrow.Visibility = ViewStates.Visible;
                    left.Visibility = ViewStates.Visible;
                    out_circle.Visibility = ViewStates.Visible;
                    eventDesc1.Visibility = ViewStates.Visible;
                    eventDesc2.Visibility = ViewStates.Visible;
                    eventDesc3.Visibility = ViewStates.Visible;



                    // Arrows follow the position: for 3 zones, position 1 shows only the right
                    // arrow, 2 shows both (no branch matches), and 3 shows only the left; a single
                    // zone hides both.
                    if (TotalZones == 1)
                    {
                        imgLeftArrow.Visibility = ViewStates.Invisible;
                        imgRightArrow.Visibility = ViewStates.Invisible;
                    }
                    else if (TotalZones == CurrentOrdNo)
                    {
                        imgLeftArrow.Visibility = ViewStates.Visible;
                        imgRightArrow.Visibility = ViewStates.Invisible;
                    }
                    else if (CurrentOrdNo == 1)
                    {
                        imgLeftArrow.Visibility = ViewStates.Invisible;
                        imgRightArrow.Visibility = ViewStates.Visible;
                    }
                }

            });

        }

        /// <summary>
        /// When the graph list is empty the chart keeps whatever it last showed.
        /// </summary>
        private void BindChart(OccupansiDetails occDet)
        {
            string tdDesc = "";
            if (occDet.occGraph.Count>0)
            {
                Microcharts.Droid.ChartView chartView = FindViewById<Microcharts.Droid.ChartView>(Resource.Id.chartView);
                List<Microcharts.Entry> entries = new List<Microcharts.Entry>();
                for (int i = 0; i < occDet.occGraph.Count; i++)
                {                  
                    
                        // A single space leaves the value label visually blank when values are
                        // switched off.
                        if (ShowBarValue == 1)
                        {
                            tdDesc = occDet.occGraph[i].occupancy.ToString();
                        }
                        else
                        {
                            tdDesc = " ";
                        }

                        // Each bar takes its height and colour from its own row and is labelled
                        // with its time.
                        entries.Add(new Microcharts.Entry(occDet.occGraph[i].occupancy)
                        {
                            Color = SkiaSharp.SKColor.Parse(occDet.occGraph[i].barColour.ToString()),
                            Label = occDet.occGraph[i].atTime.ToString(),
                            ValueLabel = tdDesc
                        });
                    
                }
                // The label colour comes from the first bar, and zero animation keeps the
                // 15-second redraws from replaying an animation.
                var tmp1 = new Microcharts.BarChart
                {
                    Entries = entries,
                    BackgroundColor = SkiaSharp.SKColors.Transparent,
                    LabelTextSize = 40f,
                    LabelColor = SkiaSharp.SKColor.Parse(occDet.occGraph[0].barColour.ToString()),
                    LabelOrientation = Microcharts.Orientation.Vertical,
                    ValueLabelOrientation = Microcharts.Orientation.Vertical,
                    BarAreaAlpha = 0,
                    AnimationDuration = new TimeSpan(0)
                };
                chartView.Chart = tmp1;
            }
        }


        private void GetZonesList()
        {            
            // TotalZones is reset first, so if the service rejects the response it stays 0 while
            // showPageData keeps its previous value.
            TotalZones = 0;
            ZoneDetails zoneDet = uiService.GetZoneDetails(AppSession.User, AppSession.User.StoreId);
            if (uiService.ValidateObject(zoneDet, this))
            {
                // The page is shown only when the zone with OrdId 1 has ShowPage 1; navigation
                // then covers Zones.Count positions starting at 1.
                var zoneshow = zoneDet.Zones.Where(arg => arg.OrdId == defaultHierarchyID).FirstOrDefault();
                if (zoneshow != null && zoneshow.ShowPage == 1)
                {
                    zoneList = zoneDet;
                    showPageData=1;
                    TotalZones = zoneDet.Zones.Count;
                    CurrentOrdNo = 1;
                    SetZoneCode();
                }
                else
                {
                    // In this branch zoneList and the session zone code are left as they were.
                    showPageData = 0;
                }
            }
        }

        private void SetZoneCode()
        {
            // The zone code is written only while the page is shown.
            if (showPageData == 1)
            {
                string zoneCode = string.Empty;
                // Requires a zone whose OrdId equals CurrentOrdNo; navigation assumes OrdId values
                // run from 1 to the zone count.
                var zone = zoneList.Zones.Where(arg => arg.OrdId == CurrentOrdNo).FirstOrDefault();
                zoneCode = zone.ZoneCode;
                // Stored on the shared session user, which is where LoadDetails reads the zone to
                // fetch.
                AppSession.User.zoneCode = zoneCode;
            }
        }



        /// <summary>
        /// Called from the chart's click handler, so this reload runs synchronously on the UI
        /// thread.
        /// </summary>
        private void ShowHideBarValue()
        {
            if (ShowBarValue == 0)
            {
                ShowBarValue = 1;
                LoadDetails();
            }
            else if (ShowBarValue == 1)
            {
                ShowBarValue = 0;
                LoadDetails();
            }
        }
        private void LeftArrowtRequest()
        {
            var validationservice = new InternetAvailability();
            bool status = validationservice.IsHostReachable();
            if (status)
            {
                // At the first zone the position stays at 1 but the zone still reloads, so the
                // arrow also acts as a refresh; the swipe handlers do nothing at the ends.
                if (CurrentOrdNo >= 2)
                {
                    CurrentOrdNo = (CurrentOrdNo - 1);

                }
                SetZoneCode();
                LoadDetails();
            }
            else
            {
                ShowInternetLostAlert();
            }
        }

        private void RightArrowRequest()
        {
            var validationservice = new InternetAvailability();
            bool status = validationservice.IsHostReachable();
            if (status)
            {
                // At the last zone the position stays put and the current zone reloads.
                if ((CurrentOrdNo) < TotalZones)
                {
                    CurrentOrdNo = (CurrentOrdNo + 1);

                }
                SetZoneCode();
                LoadDetails();
            }
            else
            {
                ShowInternetLostAlert();
            }
        }

        private void StartTimer()
        {
            timerOcc = new System.Timers.Timer();
            // The interval is 15000 ms, so a refresh runs every 15 seconds; setting Enabled
            // already starts the timer, and Start below has the same effect.
            timerOcc.Interval = 15000;
            timerOcc.Elapsed += refreshZone;
            timerOcc.Enabled = true;
            // Marks the timer as running so that LoadDetails and OnPause stop it.
            if(!timerRuns)
            {
                timerRuns = true;
                timerOcc.Start();
            }
        }

        /// <summary>
        /// Runs on a timer thread. When offline it skips LoadDetails, so the timer is not stopped
        /// and the alert repeats every tick until the host is reachable again.
        /// </summary>
        protected void refreshZone (Object sender,System.Timers.ElapsedEventArgs end)
        {
            var validationservice = new InternetAvailability();
            bool status = validationservice.IsHostReachable();
            if (status)
            {
                SetZoneCode();
                LoadDetails();
            }
            else
            {
                ShowInternetLostAlert();
            }
        }
    

        private void SwipeLeftRequest()
        {
            var validationservice = new InternetAvailability();
            bool status = validationservice.IsHostReachable();
            if (status)
            {
                // Moves forward and reloads only when a next zone exists; at the last zone the
                // swipe is ignored.
                if ((CurrentOrdNo) < TotalZones)
                {
                    CurrentOrdNo = (CurrentOrdNo + 1);
                    SetZoneCode();
                    LoadDetails();

                }
            }
            else
            {
                ShowInternetLostAlert();
            }
        }

        private void SwipeRightRequest()
        {
            var validationservice = new InternetAvailability();
            bool status = validationservice.IsHostReachable();
            if (status)
            {
                // Moves back and reloads only when a previous zone exists; at the first zone the
                // swipe is ignored.
                if (CurrentOrdNo >= 2)
                {
                    CurrentOrdNo = (CurrentOrdNo - 1);
                    SetZoneCode();
                    LoadDetails();

                }
            }
            else
            {
                ShowInternetLostAlert();
            }

        }

        private void ShowInternetLostAlert()
        {
            // Posted to the UI thread because callers include the timer thread; a new AlertService
            // is created for each alert.
            RunOnUiThread(()=>{
            new AlertService().ShowAlert("No internet connection available!", this);
            });
        }

        #endregion
    }
}
