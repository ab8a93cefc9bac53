/*
 * Shows three circles (top, middle and bottom) for one of seven days, chosen by dayOffset, which
 * stays in 0 to 6 and wraps around. OnCreate finds the views, wires swipes, arrow buttons and
 * circle taps, and loads data synchronously. OnResume loads the data again on a background thread
 * behind a progress dialog, then paints it on the UI thread. Both paths store the result in
 * outlookForTodayList, which the circle taps read later to swap measures without another request.
 * LoadStatus matches each measure to a circle by name, and the preferred names with ShowOrder 1
 * and 2 fill the location and date lines.
 */
namespace ALNERA.Android.Activities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using global::Android.App;
    using global::Android.OS;
    using global::Android.Widget;
    using global::Android.Views;
    using global::ALNERA.Android.Common;
    using global::ALNERA.Services;
    using global::ALNERA.Services.Common;
    using EnumResourceLabels = global::ALNERA.Services.ALNERAService.EnumResourceLabels;
    using Resource = global::ALNERA.Android.Resource;

    [Activity(Label = "Outlook for Today", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class OutlookforTodayActivity : ALNERACompatActivity
    {
        /// <summary>
        /// Latest fetched result. LoadDetails and the worker thread in OutlookProgressing write it,
        /// and the circle taps read it to swap measures locally.
        /// </summary>
        private OutlookForTodayDetails outlookForTodayList;
        private TextView topValueTv, middleValueTv, bottomValueTv;
        private TextView middleTimeTv, bottomTimeTv;
        private TextView locationValueTV, dateValueTv;
        private TextView topNameTV, middleNameTV, bottomNameTV;
        private TextView locationFooterValue, locationFooterHeader, dayFooterHeader;
        private ImageView topImgView, middleImgView, bottomImgView;
        private Button moveRightButton, moveLeftButton, filterButton;
        private IUIService service;
        /// <summary>
        /// Day index, kept in 0 to 6 by the swipe handlers. It starts at 0 and is passed to every
        /// fetch.
        /// </summary>
        private int dayOffset;
        private LinearLayout parentLayout;

        protected override void OnResume()
        {
            base.OnResume();
            // This catch only swallows exceptions raised while the dialog and thread are being set
            // up. Exceptions raised later on the worker or UI thread never reach it.
            try
            {
                OutlookProgressing();
            }
            catch { }
        }

        private void OutlookProgressing() 
        {
            // The spinner stays up until the UI-thread callback dismisses it, on both the success
            // path and the display-error path.
            var progressDialog = global::Android.App.ProgressDialog.Show(this, "", "Please wait...", true);
            progressDialog.SetProgressStyle(global::Android.App.ProgressDialogStyle.Spinner);
            new global::System.Threading.Thread(new global::System.Threading.ThreadStart(delegate
            {
                // The service call runs off the UI thread so it does not block it. Only the field
                // is assigned here, and every view change is posted back through RunOnUiThread.
                outlookForTodayList = service.GetOutlookForToday(AppSession.User, this.dayOffset);
                RunOnUiThread(() => {
                    try
                    {
                        // Shows the list just fetched instead of calling the service again, as
                        // LoadDetails would.
                        ShowOutlookDetails(dayOffset);
                        progressDialog.Dismiss();
                    }
                    catch (Exception ex)
                    {
                        progressDialog.Dismiss();
                    }
                });
            })).Start();
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen | global::Android.Views.WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            service = new UIService();
            // The activity never sets its own content view, so this lookup relies on base.OnCreate
            // having set a layout that contains content_frame.
            var frameLayout = (FrameLayout)this.FindViewById(Resource.Id.content_frame);
            this.LayoutInflater.Inflate(Resource.Layout.OutlookForToday, frameLayout);
            LoadFilterControlDetails(this);
            // Must run before the handlers below, which attach to the views it finds, and before
            // LoadDetails, which writes to them.
            DeclareControls();

            var gestListener = new GestureListener(this);
            // A left swipe moves to the next day and a right swipe to the previous one.
            gestListener.swipeEvent += ((object sender, SwipeDirection swipe) =>
            {
                if (swipe == SwipeDirection.Left)
                {
                    HandleSwipeLeft();
                }
                else if (swipe == SwipeDirection.Right)
                {
                    HandleSwipeRight();
                }
            });

            parentLayout.SetOnTouchListener(new OnSwipeTouchListener(this, gestListener));
            // Tapping the middle or bottom image toggles which of two measures that circle shows,
            // using the list already held.
            middleImgView.Click += (object sender, EventArgs e) =>
            {
                ChangeValueOfMiddleCircle();
            };

            bottomImgView.Click += (object sender, EventArgs e) =>
            {
                ChangeValueOfLastCircle();
            };

            moveLeftButton = this.FindViewById<Button>(Resource.Id.moveLeftButton);
            moveRightButton = this.FindViewById<Button>(Resource.Id.moveRightButton);

            // The buttons are crossed with the handlers. The left button steps back a day like a
            // right swipe, and the right button steps forward like a left swipe.
            moveLeftButton.Click += (object sender, EventArgs e) =>
            {
                this.HandleSwipeRight();
            };

            moveRightButton.Click += (object sender, EventArgs e) =>
            {
                this.HandleSwipeLeft();
            };
            try
            {
                // The first load runs synchronously on the UI thread, and any exception from it is
                // shown as an alert with its message.
                LoadDetails(this.dayOffset);
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Declares the controls.
        /// </summary>
        private void DeclareControls()
        {
            parentLayout = this.FindViewById<LinearLayout>(Resource.Id.parentLayout);
            topValueTv = FindViewById<TextView>(Resource.Id.topValue);

            middleValueTv = FindViewById<TextView>(Resource.Id.middleValue);

            bottomValueTv = FindViewById<TextView>(Resource.Id.bottomValue);
            middleTimeTv = FindViewById<TextView>(Resource.Id.middleTimeView);

            bottomTimeTv = FindViewById<TextView>(Resource.Id.bottomTimeView);
            topNameTV = FindViewById<TextView>(Resource.Id.topText);

            middleNameTV = FindViewById<TextView>(Resource.Id.middleText);
            bottomNameTV = base.FindViewById<TextView>(Resource.Id.bottomText);

            locationValueTV = FindViewById<TextView>(Resource.Id.locationValueView);
            dateValueTv = FindViewById<TextView>(Resource.Id.dateValueView);

            topImgView = FindViewById<ImageView>(Resource.Id.topImageView);
            middleImgView = FindViewById<ImageView>(Resource.Id.middleImageView);

            bottomImgView = FindViewById<ImageView>(Resource.Id.bottomImageView);

            filterButton = FindViewById<Button>(Resource.Id.filterBtn);
            // When the user's filter data says not to show the filter, the button is removed from
            // the layout, not just hidden.
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;
            locationFooterHeader = base.FindViewById<TextView>(Resource.Id.locationFooterHeader);
            dayFooterHeader = base.FindViewById<TextView>(Resource.Id.dayFooterHeader);
            dayFooterHeader.Text = string.Format("{0}  : ", service.GetResourceValue(EnumResourceLabels.DAY.ToString()));
            locationFooterHeader.Text = string.Format("{0} : ", service.GetResourceValue(EnumResourceLabels.LOCALSTORE.ToString()));
        }

        public override void LoadFilterControlDetails(Activity childActivity)
        {
            base.LoadFilterControlDetails(childActivity);
        }

        /// <summary>
        /// Changes the value of last circle.
        /// </summary>
        private void ChangeValueOfLastCircle()
        {
            try
            {
                if (outlookForTodayList != null)
                {
                    var swapMeasureName = String.Empty;
                    // The current measure is recognised by comparing the localized label on screen
                    // with the localized traffic-outlook label. A match switches to the highest
                    // traffic hour, and any other label, including empty, switches to traffic
                    // outlook.
                    if (bottomNameTV.Text == service.GetResourceValue(EnumResourceLabels.TRAFFICOUTLOOKTODAY.ToString()))
                        swapMeasureName = EnumResourceLabels.HIGHESTTRAFFICHOUR.ToString();
                    else
                        swapMeasureName = EnumResourceLabels.TRAFFICOUTLOOKTODAY.ToString();

                    // If the held list has no measure with the target name, the circle is left as
                    // it was.
                    var data = outlookForTodayList.ToList.Where(x => x.measurename == swapMeasureName).FirstOrDefault();
                    if (data != null)
                    {
                        bottomNameTV.Text = service.GetResourceValue(data.measurename);
                        bottomValueTv.Text = data.measurevalue;
                        bottomTimeTv.Text = data.hourrange;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Changes the value of middle circle.
        /// </summary>
        private void ChangeValueOfMiddleCircle()
        {
            try
            {
                if (outlookForTodayList != null)
                {
                    var swapMeasureName = String.Empty;
                    // Toggles between the lowest conversion rate hour and the corresponding
                    // conversion hour, using the same label comparison as the bottom circle.
                    if (middleNameTV.Text == service.GetResourceValue(EnumResourceLabels.LOWESTCONVERSIONRATEHOUR.ToString()))
                        swapMeasureName = EnumResourceLabels.CORRESPONDENTCONVERSIONHOUR.ToString();
                    else
                        swapMeasureName = EnumResourceLabels.LOWESTCONVERSIONRATEHOUR.ToString();

                    var data = outlookForTodayList.ToList.Where(x => x.measurename == swapMeasureName).FirstOrDefault();
                    if (data != null)
                    {
                        //Checking LCR
                        double lcrValue = 0;
                        if ((data.measurevalue != null) && (data.measurevalue != string.Empty))
                        {
                            // The percent sign is stripped and the rest is parsed with the
                            // invariant culture, so "12.5%" becomes 12.5. Text that does not parse
                            // throws before any view is cleared, and the catch leaves the circle
                            // unchanged.
                            lcrValue = Convert.ToDouble(data.measurevalue.Replace("%", string.Empty), CultureInfo.InvariantCulture);
                        }

                        // Value and time are cleared first. An empty value, or one of zero or
                        // less, therefore leaves them blank while the name keeps its previous
                        // label.
                        middleValueTv.Text = string.Empty;
                        middleTimeTv.Text = string.Empty;

                        if (lcrValue > 0)
                        {
                            middleNameTV.Text = service.GetResourceValue(data.measurename);
                            middleValueTv.Text = data.measurevalue;
                            middleTimeTv.Text = data.hourrange;
                        }
                    }
                }
            }
            catch { }
        }

        private void HandleSwipeRight()
        {
            // Wraps from 0 to 6, so stepping back from the first day lands on the last.
            dayOffset--;

            if (dayOffset < 0)
                dayOffset = 6;

            LoadDetails(dayOffset);
        }

        private void HandleSwipeLeft()
        {
            // Wraps from 6 to 0, so 6 + 1 becomes 0.
            dayOffset++;

            if (dayOffset > 6)
                dayOffset = 0;

            LoadDetails(dayOffset);
        }

        /// <summary>
        /// Loads the details.
        /// </summary>
        /// <returns><c>true</c>, if details was loaded, <c>false</c> otherwise.</returns>
        /// <param name="dayOffset">Day offset.</param>
        private bool LoadDetails(int dayOffset)
        {
            // Fetches synchronously on the calling thread, replacing the list that the circle taps
            // read.
            this.outlookForTodayList = service.GetOutlookForToday(AppSession.User, dayOffset);

            // ValidateObject receives the activity. The circles are redrawn only when it accepts
            // the result; otherwise they keep the previous values.
            if (this.service.ValidateObject(outlookForTodayList, this))
            {
                // LoadStatus is async void, so this call returns at its first awaited image
                // download. The lines below run before the circles are all filled.
                LoadStatus(outlookForTodayList.ToList);
            }

            // The preferred name with ShowOrder 1 goes to the location line and the footer, and
            // ShowOrder 2 goes to the date line. A missing entry shows an empty string.
            PreferenceName preferenceName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1)
                                                                            .FirstOrDefault();

            PreferenceName nextPreferenceName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 2)
                                                                            .FirstOrDefault();

            locationValueTV.Text = preferenceName != null ? preferenceName.Name : string.Empty;
            dateValueTv.Text = nextPreferenceName != null ? nextPreferenceName.Name : string.Empty;

            string text = preferenceName != null ? preferenceName.Name : string.Empty;
            // The footer view is looked up again on every load rather than once in
            // DeclareControls.
            this.locationFooterValue = FindViewById<TextView>(Resource.Id.locationFooterValue);
            this.locationFooterValue.Text = text;

            return outlookForTodayList.IsValid;
        }

        /// <summary>
        /// Performs the same display steps as LoadDetails without fetching, using the data
        /// OutlookProgressing stored.
        /// </summary>
        private bool ShowOutlookDetails(int dayOffset)
        {
            if (this.service.ValidateObject(outlookForTodayList, this))
            {
                LoadStatus(outlookForTodayList.ToList);
            }

            PreferenceName preferenceName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1)
                                                                            .FirstOrDefault();

            PreferenceName nextPreferenceName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 2)
                                                                            .FirstOrDefault();

            locationValueTV.Text = preferenceName != null ? preferenceName.Name : string.Empty;
            dateValueTv.Text = nextPreferenceName != null ? nextPreferenceName.Name : string.Empty;

            string text = preferenceName != null ? preferenceName.Name : string.Empty;
            this.locationFooterValue = FindViewById<TextView>(Resource.Id.locationFooterValue);
            this.locationFooterValue.Text = text;

            return outlookForTodayList.IsValid;
        }

        /// <summary>
        /// Loads the status.
        /// </summary>
        /// <param name="oft">Oft.</param>
        private async void LoadStatus(List<OutlookForTodayModel> oft)
        {
            // Becomes true only when a lowest conversion rate measure has a positive value.
            // Otherwise the middle name ends up showing the no-conversion message.
            bool bLCRFound = false;

            try
            {
                // Measures are matched to circles by name, and other names are ignored. The
                // corresponding conversion hour therefore appears only when the middle circle is
                // tapped.
                foreach (var measure in oft)
                {
                    if (measure.measurename == EnumResourceLabels.TRAFFICOUTLOOKTODAY.ToString())
                    {
                        //Top Custom Top Text
                        await DownloadManager.FromUrlImage(measure.ImageUrl, this.topImgView);
                        // Each image download is awaited before its texts are set, so a circle's
                        // labels appear only after its image finishes. The top circle uses the
                        // measure's own rtext, not a localized label.
                        topNameTV.Text = measure.rtext;
                        topValueTv.Text = measure.measurevalue;
                    }
                    else if (measure.measurename == EnumResourceLabels.HIGHESTTRAFFICHOUR.ToString())
                    {
                        await DownloadManager.FromUrlImage(measure.ImageUrl, this.bottomImgView);
                        bottomNameTV.Text = service.GetResourceValue(measure.measurename);
                        bottomValueTv.Text = measure.measurevalue;
                        bottomTimeTv.Text = measure.hourrange;
                    }
                    else if (measure.measurename == EnumResourceLabels.LOWESTCONVERSIONRATEHOUR.ToString())
                    {
                        //Checking LCR
                        double lcrValue = 0;
                        if ((measure.measurevalue!=null)  && (measure.measurevalue != string.Empty))
                        {
                            // Uses the same percent stripping and invariant parse as the
                            // middle-circle tap. A value that does not parse throws, and the catch
                            // below ends the loop, leaving later circles unfilled.
                            lcrValue = Convert.ToDouble(measure.measurevalue.Replace("%",""), CultureInfo.InvariantCulture);
                        }

                        middleTimeTv.Text = "";
                        middleValueTv.Text = "";

                        // Only a positive rate fills the middle circle. A zero or empty rate
                        // leaves its value and time blank.
                        if (lcrValue>0)
                        {
                            await DownloadManager.FromUrlImage(measure.ImageUrl, this.middleImgView);
                            middleNameTV.Text = service.GetResourceValue(measure.measurename);
                            middleValueTv.Text = measure.measurevalue;
                            middleTimeTv.Text = measure.hourrange;
                            bLCRFound = true;
                        }
                    }
                }

                if (!bLCRFound)
                {
                    this.middleNameTV.Text = service.GetResourceValue(EnumResourceLabels.NOCONVERSIONDATAISAVAILABLE.ToString());
                }
            }
            catch { }
        }

        /// <summary>
        /// After the base class handles the store model, the current day is fetched again and
        /// redrawn with the same dayOffset.
        /// </summary>
        public override void LoadStoreDetails(StoreModel storeModel)
        {
            base.LoadStoreDetails(storeModel);
            LoadDetails(dayOffset);
        }
    }
}
