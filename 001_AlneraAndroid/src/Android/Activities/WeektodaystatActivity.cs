/*
 * Shows three measure tiles for a chosen time window (last 7 days, last 28 days or week to date)
 * together with a list of store-hierarchy levels whose choices can be changed through a picker.
 * Each OnResume fetches the stats and hierarchy store lists on a background thread. It then moves
 * to the UI thread, where LoadDetails fills the tiles through LoadStatus, and LoadStores builds
 * `dictionary` (row position to chosen store) and `filteredDictionary` (level ID to picker
 * choices). Tapping a row opens the picker, and Done then runs UpdateStores, which refetches the
 * chosen node's children and narrows the deeper levels, after which the choice is saved and the
 * stats reload. Vertical swipes page through the measures three at a time using CurrentPageNumber
 * and TotalPageNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using SpreadsheetGear;
using Color = Android.Graphics.Color;
using ALNERA.Services;

using Android.Content.PM;
using static ALNERA.Services.ALNERAService;
using ALNERA.Android.Common;
using ALNERA.Android.Activities;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "WeektodaystatActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.DesignDemo")]
    public class WeektodaystatActivity : ALNERACompatActivity
    {
        #region Client Activity Implementation       
        RecyclerView.LayoutManager mLayoutManager;
        /// <summary>
        /// Rebuilt on every LoadStores call. Its row count is the number of distinct levels, so row
        /// position N stands for storeLevels[N].
        /// </summary>
        private StoreSelectionAdapter mAdapter;
        /// <summary>
        /// Created only in OnItemClick for the tapped row. PickerDoneButtonPressed reads its
        /// SelectedItem.
        /// </summary>
        private PickerModelAdapterStore mPickerAdapter;
        private RecyclerView mRecyclerView;
        private RecyclerView mPickerRecyclerView;
        private LinearLayout pickerContainerView;
        private LinearLayout topbuttonContinerView;
        private LinearLayout filterContainerView;
        private ImageView imageView1;
        private ImageView imageView2;
        private ImageView imageView3;
        private TextView locationFooterHeader;
        private TextView dayFooterHeader;
        TextView dateHeaderTv;
        TextView datevalueTv;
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
        private Button topbutton1;
        private Button topbutton2;
        private Button topbutton3;
        /// <summary>
        /// The tab button currently flagged Selected. Each tab handler clears the flag on it before
        /// pointing it at the new tab.
        /// </summary>
        private Button selectedButton;
        #endregion

        #region Services & Fields
        /// <summary>
        /// Set by LoadStores from the fetched selection and by UpdateStores from a picker choice.
        /// Its hierarchyID and levelID drive the location label and the narrowing of deeper levels.
        /// </summary>
        StoreModel SelectedStore { get; set; }
        /// <summary>
        /// Written by LoadStatus. Swipes and picker Done reuse it so the same time window reloads.
        /// </summary>
        EnumResourceLabels CurrentTabName { get; set; }
        /// <summary>
        /// Zero-based page of measures, three per page. It is not reset when the tab changes, so
        /// the page carries over between tabs.
        /// </summary>
        int CurrentPageNumber { get; set; }
        /// <summary>
        /// Computed by LoadStatus from the user's preferred measure count. SwipeUpRequest uses it
        /// as the upper bound.
        /// </summary>
        int TotalPageNumber { get; set; }
        /// <summary>
        /// The stores under the currently chosen node. LoadStores points it at initialStoreDetails,
        /// and UpdateStores replaces it with a fresh fetch. OnItemClick searches it to preselect
        /// the picker row.
        /// </summary>
        StoreDetails filteredStoreDetails;
        /// <summary>
        /// Distinct level IDs taken from the whole tree in first-seen order. The index into this
        /// list is the row position of the store-level list.
        /// </summary>
        List<int> storeLevels;
        IUIService service;
        StatusDetails statusDetails;
        /// <summary>
        /// Keys are row positions as strings ("0", "1", ...) and values are the store chosen at
        /// that row. It is filled in order from selectedStoreDetails.Stores.
        /// </summary>
        Dictionary<string, StoreModel> dictionary;
        /// <summary>
        /// Keys are level IDs as strings and values are the stores offered in the picker for that
        /// level. UpdateStoreInitial and UpdateStores narrow these lists.
        /// </summary>
        Dictionary<string, List<StoreModel>> filteredDictionary;
        /// <summary>
        /// Row position whose picker is open. PickerDoneButtonPressed uses it to walk back through
        /// earlier rows and to reset later ones.
        /// </summary>
        int pickerSelection;
        LinearLayout measureUpLayout;
        LinearLayout measureDownLayout;
        FrameLayout parentFrameLayout;
        /// <summary>
        /// Hierarchy ID used when "all stores" is chosen and no earlier row holds a concrete store.
        /// For this ID the location label shows RequestCallback.Client.
        /// </summary>
        const int defaultHierarchyID = 1;
        /// <summary>
        /// Fetched with hierarchy ID 0. It supplies the full level list and the choices for levels
        /// not yet narrowed.
        /// </summary>
        StoreDetails overallStoreDetails;
        /// <summary>
        /// Stores under the user's starting node. It seeds filteredStoreDetails and gives
        /// LoadStores a fallback name lookup.
        /// </summary>
        StoreDetails initialStoreDetails;
        /// <summary>
        /// Result of GetHierarchyUserStore for the starting node. Each entry becomes one row entry
        /// in `dictionary`.
        /// </summary>
        StoreDetails selectedStoreDetails;

        #endregion

        #region Event Handlers
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // The window flags are added before base.OnCreate, so they apply from the first
                // frame.
                Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.Fullscreen);
                base.OnCreate(savedInstanceState);
                // The service must exist before DeclareControls, which uses it for the footer
                // label texts.
                service = new UIService();
                CurrentTabName = EnumResourceLabels.Last7Days;

                // Inflates this page into the base activity's main container. None of the
                // FindViewById lookups below succeed until this has run.
                var parentLayout = (FrameLayout)FindViewById(Resource.Id.layoutMainContainer);
                LayoutInflater.Inflate(Resource.Layout.Weektodaystat, parentLayout);

                var view = FindViewById<FrameLayout>(Resource.Id.parentFrameLayout);
                // Tapping the page background closes any open filter or picker panel.
                view.Click += (sender, e) =>
                {

                    HideFilterandPickerView();
                };

                #region Wire Event Handlers

                // These start empty and are replaced by the OnResume load.
                filteredStoreDetails = new StoreDetails();
                overallStoreDetails = new StoreDetails();
                initialStoreDetails = new StoreDetails();
                selectedStoreDetails = new StoreDetails();
                dictionary = new Dictionary<string, StoreModel>();
                filteredDictionary = new Dictionary<string, List<StoreModel>>();
                // Every control field used below is assigned here, so this call has to stay ahead
                // of them.
                DeclareControls();

                #endregion
            selectedButton = topbutton1;
            filterContainerView.Visibility = ViewStates.Gone;

            topbutton1.Text = service.GetResourceValue(EnumResourceLabels.Last7Days.ToString());
            topbutton2.Text = service.GetResourceValue (EnumResourceLabels.Last28Days.ToString());
            topbutton3.Text = service.GetResourceValue (EnumResourceLabels.WeekToDate.ToString());
            // The blue/grey colour only takes effect for topbutton2. ChangeTabBackgroundColor
            // gives the outer tabs drawables instead.
            ChangeTabBackgroundColor (topbutton1, Color.Rgb (31, 73, 125), true);
            ChangeTabBackgroundColor (topbutton2, Color.Rgb (144, 144, 144), false);
            ChangeTabBackgroundColor (topbutton3, Color.Rgb (144, 144, 144), false);


                imageView1.SetImageResource(Resource.Drawable.refresh_small);
                imageView2.SetImageResource(Resource.Drawable.mood_small);
                imageView3.SetImageResource(Resource.Drawable.store_small);

                // Only the store-level list uses this manager; the picker list gets its own
                // instance below.
                mLayoutManager = new LinearLayoutManager(this);


            selectedButton = topbutton1;
            filterContainerView.Visibility = ViewStates.Gone;
            // Measures start at the first page of three.
            CurrentPageNumber = 0;



                mRecyclerView.SetLayoutManager(mLayoutManager);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));

                GestureListener gestureListner = new GestureListener(this);
                // A downward swipe moves to the previous page and an upward swipe to the next.
                // Both handlers reload the current tab.
                gestureListner.swipeEvent += (object sender, SwipeDirection swipe) =>
                {
                    if (swipe == SwipeDirection.Bottom)
                    {
                        SwipeDownRequest();
                    }

                    else if (swipe == SwipeDirection.Top)
                    {
                        SwipeUpRequest();
                    }
                };

                var swipeTouchListener = new OnSwipeTouchListener(this, gestureListner);

                // The swipe listener is attached to the parent frame so swipes anywhere on the
                // page are caught.
                parentFrameLayout.SetOnTouchListener(swipeTouchListener);

                // Cancel closes the picker without applying the highlighted item. `dictionary` and
                // the session are left untouched.
                pickerCancel.Click += (sender, e) =>
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };
                pickerDone.Click += (sender, e) =>
                {
                    // If PickerDoneButtonPressed throws, the hide line is skipped, so the picker
                    // stays open.
                    try
                    {
                        PickerDoneButtonPressed();
                        pickerContainerView.Visibility = ViewStates.Gone;
                    }
                    catch (Exception)
                    { }

                };

                filterButton.Click += (sender, e) =>
                {
                    PopupFilter();
                };
                topbutton1.Click += (sender, e) =>
                {
                    SelectTab1(sender);
                };

                topbutton2.Click += (sender, e) =>
                {
                    SelectTab2(sender);
                };

                topbutton3.Click += (sender, e) =>
                {
                    SelectTab3(sender);
                };
                // A null transformation method stops Android from rendering the button text in all
                // caps, so these labels show as written.
                pickerCancel.TransformationMethod = null;
                pickerDone.TransformationMethod = null;
            }
            catch (Exception ex)
            {
                // Setup errors are only reported in an alert. The activity stays open with
                // whatever was wired before the failure.
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Switches to week to date: it closes the panels, moves the Selected flag, swaps tab
        /// backgrounds and reloads the tiles from the already fetched statusDetails.
        /// </summary>
        private void SelectTab3(object sender)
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
                LoadStatus(EnumResourceLabels.WeekToDate);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same steps as SelectTab3 for the last 28 days window. The middle tab gets a flat colour,
        /// not a drawable.
        /// </summary>
        private void SelectTab2(object sender)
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
                LoadStatus(EnumResourceLabels.Last28Days);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same steps as SelectTab3 for the last 7 days window.
        /// </summary>
        private void SelectTab1(object sender)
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
                LoadStatus(EnumResourceLabels.Last7Days);
            }
            catch
            {

            }
        }

        private void PopupFilter()
        {
            // The picker is closed first, so toggling the filter never leaves both panels open.
            pickerContainerView.Visibility = ViewStates.Gone;
            if (filterContainerView.Visibility == ViewStates.Visible)
                filterContainerView.Visibility = ViewStates.Gone;
            else
                filterContainerView.Visibility = ViewStates.Visible;
        }

        #endregion

        #region Private methods
        private void DeclareControls()
        {
            // parentFrameLayout receives the swipe listener in OnCreate.
            parentFrameLayout = FindViewById<FrameLayout>(Resource.Id.parentFrameLayout);

            mRecyclerView = FindViewById<RecyclerView>(Resource.Id.driveListView);
            mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.pickerListView);
            pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
            topbuttonContinerView = FindViewById<LinearLayout>(Resource.Id.topbuttonsLinear);
            filterContainerView = FindViewById<LinearLayout>(Resource.Id.lstFilterData);
            imageView1 = FindViewById<ImageView>(Resource.Id.imageView1);
            imageView2 = FindViewById<ImageView>(Resource.Id.imageView2);
            imageView3 = FindViewById<ImageView>(Resource.Id.imageView3);
            pickerDone = FindViewById<Button>(Resource.Id.pickerDone);
            pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel);
            filterButton = FindViewById<Button>(Resource.Id.filterTopBtnButton);
            topbutton1 = FindViewById<Button>(Resource.Id.topbutton1);
            topbutton2 = FindViewById<Button>(Resource.Id.topbutton2);
            topbutton3 = FindViewById<Button>(Resource.Id.topbutton3);
            measureUpLayout = FindViewById<LinearLayout>(Resource.Id.upTouchLayout1);
            measureDownLayout = FindViewById<LinearLayout>(Resource.Id.downTouchLayout1);
            dateHeaderTv = FindViewById<TextView>(Resource.Id.dateHeader);
            datevalueTv = FindViewById<TextView>(Resource.Id.datevalue);
            locationHeaderTv = FindViewById<TextView>(Resource.Id.locationHeader);
            locationValueTv = FindViewById<TextView>(Resource.Id.locationvalue);
            tvheading1 = FindViewById<TextView>(Resource.Id.tvheading1);
            tvheading2 = FindViewById<TextView>(Resource.Id.tvheading2);
            tvheading3 = FindViewById<TextView>(Resource.Id.tvheading3);
            tvvalue1 = FindViewById<TextView>(Resource.Id.tvvalue1);
            tvvalue2 = FindViewById<TextView>(Resource.Id.tvvalue2);
            tvvalue3 = FindViewById<TextView>(Resource.Id.tvvalue3);
            // The filter button appears only when the user's filter data allows it.
            filterButton.Visibility = AppSession.User.FilterData.ShowFilter ? ViewStates.Visible : ViewStates.Gone;
            // These refer to the same views as locationHeaderTv and dateHeaderTv, so both names
            // change one label.
            locationFooterHeader = FindViewById<TextView>(Resource.Id.locationHeader);
            dayFooterHeader = FindViewById<TextView>(Resource.Id.dateHeader);

            locationFooterHeader.Text = service.GetResourceValue(EnumResourceLabels.FooterHeader.ToString()) + " : ";
            dayFooterHeader.Text = service.GetResourceValue(EnumResourceLabels.FooterDateHeader.ToString()) + "  : ";
        }

        private void WeekToDaysProgressing()
        {
            // The dialog is indeterminate and stays up until the UI-thread block below dismisses
            // it.
            var progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            new System.Threading.Thread(new ThreadStart(delegate
            {
                // The fetches run off the UI thread.
                statusDetails = service.GetWeekToDateStats(AppSession.User, AppSession.User.StoreId);

                // A nonzero LevelId means the user already holds a stored selection, so loading
                // starts from StoreId. Otherwise loading starts from the filter data's
                // HierarchyID.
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

                // Android views may only be changed on the UI thread, so the tiles and the list
                // are filled here.
                RunOnUiThread(() =>
                {
                    try
                    {
                        // Store rows are rebuilt only when the stats come back valid. Either way
                        // the dialog is dismissed, including on an exception.
                        if (LoadDetails(this.CurrentTabName, AppSession.User.StoreId))
                        {
                            if (AppSession.User.LevelId != 0)
                            {
                                LoadStores(AppSession.User.StoreId, AppSession.User.LevelId);
                            }
                            else
                            {
                                LoadStores(AppSession.User.FilterData.HierarchyID, AppSession.User.FilterData.LevelID);
                            }

                        }
                        progressDialog.Dismiss();
                    }
                    catch (Exception)
                    {
                        progressDialog.Dismiss();
                    }
                });
            })).Start();
        }

        protected override void OnResume()
        {
            // Runs each time the activity returns to the foreground, so the stats and store lists
            // reload on every resume.
            base.OnResume();
            try
            {
                WeekToDaysProgressing();
            }
            catch
            {

            }
        }

        private void SwipeDownRequest()
        {
            try
            {
                // Page 0 is the floor. A downward swipe on the first page just reloads the same
                // page.
                if (CurrentPageNumber != 0)
                {
                    CurrentPageNumber -= 1;
                }
                LoadStatus(CurrentTabName);
            }
            catch
            {

            }
        }

        private void SwipeUpRequest()
        {
            try
            {
                // With PreferredSelectedMeasure 7, TotalPageNumber is 3, so pages run 0 to 2. An
                // upward swipe on page 2 stays on page 2.
                if (CurrentPageNumber < TotalPageNumber - 1)
                {
                    CurrentPageNumber += 1;
                }
                LoadStatus(CurrentTabName);
            }
            catch
            {

            }
        }

        private void HideFilterandPickerView()
        {
            filterContainerView.Visibility = ViewStates.Gone;
            pickerContainerView.Visibility = ViewStates.Gone;
        }

        private void ChangeTabBackgroundColor(Button button, Color color, bool isSelected)
        {
            // The left and right tabs get selected or unselected rounded drawables. Any other
            // button, here topbutton2, gets the flat colour passed in.
            switch (button.Id)
            {
                case Resource.Id.topbutton1:
                    button.Background = isSelected ? Resources.GetDrawable(Resource.Drawable.active_left) : Resources.GetDrawable(Resource.Drawable.inactive_left);
                    break;

                case Resource.Id.topbutton3:
                    button.Background = isSelected ? Resources.GetDrawable(Resource.Drawable.active_rigth) : Resources.GetDrawable(Resource.Drawable.inactive_rigth);
                    break;

                default:
                    button.SetBackgroundColor(color);
                    break;
            }
        }


        private void LoadStores(int storeID, int levelID)
        {
            // load overall details
            service.ValidateObject(this.overallStoreDetails, this);
            service.ValidateObject(this.selectedStoreDetails, this);

            // Picks the selected store at the requested level. If exactly one store came back,
            // that store is used whatever its level.
            StoreModel storeModel = this.selectedStoreDetails.Stores.Where(arg1 => arg1.levelID == levelID).FirstOrDefault();


            if (selectedStoreDetails.Stores.Count == 1)
            {
                storeModel = this.selectedStoreDetails.Stores.FirstOrDefault();
            }
            else if (this.selectedStoreDetails.Stores.Count == 0 && AppSession.RequestCallback != null)
            {
                this.locationValueTv.Text = AppSession.RequestCallback.Client;
            }

            if (storeModel != null)
            {
                this.SelectedStore = storeModel;
                // A concrete name is shown directly. The "all stores" label maps to the client
                // name for the default ID, and otherwise to the matching name in
                // initialStoreDetails.
                if (SelectedStore.hierarchyName != service.GetResourceValue(EnumResourceLabels.AllStore.ToString()))
                {
                    locationValueTv.Text = SelectedStore.hierarchyName;
                }
                else if (SelectedStore.hierarchyID == defaultHierarchyID)
                {
                    if (AppSession.RequestCallback != null)
                    {
                        locationValueTv.Text = AppSession.RequestCallback.Client;
                    }
                }
                else
                {
                    StoreModel store = initialStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                    if (store != null)
                    {
                        locationValueTv.Text = store.hierarchyName;
                    }
                }
            }
            else if (this.selectedStoreDetails.Stores.Count != 0 || AppSession.RequestCallback == null)
            {

                PreferenceName preferenceName = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                string storeName = preferenceName != null ? preferenceName.Name : string.Empty;
                locationValueTv.Text = storeName;
            }

            // Example: overall stores at levels [1, 1, 2, 3, 3] give storeLevels [1, 2, 3] and
            // three rows.
            storeLevels = overallStoreDetails.Stores.Select(row => row.levelID).Distinct().ToList();
            // Both maps are cleared because this runs on every resume. Calling Add on a leftover
            // key would throw ArgumentException.
            dictionary.Clear();
            filteredDictionary.Clear();

            foreach (int level in storeLevels)
            {
                List<StoreModel> filteredModel = new List<StoreModel>();
                filteredModel = overallStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                // Before narrowing, every level offers all stores of that level from the whole
                // tree.
                filteredDictionary.Add(level.ToString(), filteredModel);
            }

            // This copies the reference, so filteredStoreDetails and initialStoreDetails are the
            // same object until UpdateStores replaces it.
            filteredStoreDetails = this.initialStoreDetails;

            Int32 counter = 0;
            int draggingLevelID = AppSession.User.FilterData.LevelID;
            if (AppSession.User.LevelId != 0)
            {
                draggingLevelID = AppSession.User.LevelId;
            }
            foreach (StoreModel storeItemModel in selectedStoreDetails.Stores)
            {
                var model = storeItemModel;
                // Row keys follow the order of selectedStoreDetails.Stores, starting at "0".
                dictionary.Add(counter.ToString(), model);
                counter++;
            }
            // Narrows the picker lists relative to the first selected store.
            this.UpdateStoreInitial(selectedStoreDetails.Stores.FirstOrDefault());
            // Row count equals the number of distinct levels. The adapter reads each row's current
            // choice from `dictionary`.
            mAdapter = new StoreSelectionAdapter(storeLevels.Count, dictionary, this.overallStoreDetails.Stores);
            mAdapter.ItemClick += OnItemClick;
            this.mRecyclerView.SetAdapter(mAdapter);
        }

        void OnItemClick(object sender, int position)
        {
            try
            {
                // The picker opens for the tapped row, and pickerSelection records that row for
                // Done.
                pickerContainerView.Visibility = ViewStates.Visible;
                pickerSelection = position;
                // The row position indexes storeLevels, whose value is the key into
                // filteredDictionary.
                List<StoreModel> levelStores = this.filteredDictionary[this.storeLevels[position].ToString()];
                // The preselected row stays 0 when the tapped row has no entry or holds the "all
                // stores" label. FindIndex yields -1 when the name is missing from levelStores.
                int selectedIndex = 0;

                if (dictionary.ContainsKey(position.ToString()))
                {
                    StoreModel selectedItemModel = this.filteredStoreDetails.Stores.Where(arg1 =>
                    arg1.hierarchyID == dictionary[position.ToString()].hierarchyID && dictionary[position.ToString()].hierarchyName != service.GetResourceValue(EnumResourceLabels.AllStore.ToString())).FirstOrDefault();
                    if (selectedItemModel != null)
                    {
                        selectedIndex = levelStores.FindIndex(a => a.hierarchyName == selectedItemModel.hierarchyName);
                    }
                }
                // The picker is rebuilt for each tap so it shows only the tapped level's choices.
                mPickerAdapter = new PickerModelAdapterStore(levelStores, selectedIndex);
                mPickerAdapter.ItemClick += OnPickerItemClick;
                this.mPickerRecyclerView.SetAdapter(mPickerAdapter);
                // Scrolls so the preselected store is visible.
                mPickerRecyclerView.GetLayoutManager().ScrollToPosition(selectedIndex);
            }
            catch
            {

            }
        }

        void OnPickerItemClick(object sender, int position)
        {
            // Only the highlight moves here. Nothing is applied until Done is pressed.
            mPickerAdapter.LastSelectedIndex = position;
            mPickerAdapter.NotifyDataSetChanged();
        }


        //Load Records
        private bool LoadDetails(EnumResourceLabels TabName, int storeId)
        {
            // Stats are refetched for the given store. The return value gates LoadStores in
            // WeekToDaysProgressing.
            statusDetails = service.GetWeekToDateStats(AppSession.User, storeId);
            if (service.ValidateObject(this.statusDetails, this))
            {
                LoadStatus(TabName);
            }
            return statusDetails.IsValid;
        }

        /// <summary>
        /// Being async void, failures after an await reach only this method's catch, which shows
        /// them in an alert.
        /// </summary>
        private async void LoadStatus(EnumResourceLabels TabName)
        
        {
            try
            {

                int maximumMeasureCountToDisplay = 3;

                CurrentTabName = TabName;

                // Nothing is redrawn unless stats exist and the user has a positive preferred
                // measure count.
                if (this.statusDetails.StatusList != null && statusDetails.StatusList.Count > 0 && AppSession.User.PreferredSelectedMeasure > 0)
                {
                    // Status entries for the current tab are those whose name equals the tab's
                    // enum name.
                    var filteredStatus = this.statusDetails.StatusList.Where(i => i.name == TabName.ToString()).ToList();

                    // Example: with 7 preferred measures and 3 per page, pageCount is ceil(7/3) =
                    // 3.
                    double pageCount = System.Math.Ceiling((double)AppSession.User.PreferredSelectedMeasure / maximumMeasureCountToDisplay);
                    TotalPageNumber = Convert.ToInt32(pageCount);

                    // Non-last pages show 3 tiles. On the last page the count is
                    // PreferredSelectedMeasure % 3, or 3 when the remainder is 0. For 7 measures,
                    // page 2 shows 1 tile; for 6 measures, page 1 shows 3.
                    int preferredMeasureCount = TotalPageNumber - 1 == CurrentPageNumber ? AppSession.User.PreferredSelectedMeasure % maximumMeasureCountToDisplay == 0 ? maximumMeasureCountToDisplay : AppSession.User.PreferredSelectedMeasure % maximumMeasureCountToDisplay : maximumMeasureCountToDisplay;
                    // The page's first entry: page 2 starts at filteredStatus[6].
                    int startPrefferedMeasure = CurrentPageNumber * maximumMeasureCountToDisplay;
                    if (filteredStatus.Count > 0)
                    {
                        if (AppSession.User.PreferredSelectedMeasure > 0 || AppSession.User.PreferredSelectedMeasure == -1)
                        {
                            await DownloadManager.FromUrlImage(filteredStatus[startPrefferedMeasure].imageurl, imageView1);
                            tvheading1.Text = filteredStatus[startPrefferedMeasure].measuretext;
                            tvvalue1.Text = filteredStatus[startPrefferedMeasure].measurevalue;
                            DateTime todayDate = DateTime.Today.AddDays(-1);
                            // Last 7 days shows only the start date. The other two windows show
                            // "start vs end".
                            if (TabName == EnumResourceLabels.Last7Days)
                            {
                                datevalueTv.Text = filteredStatus[startPrefferedMeasure].sdate;
                            }
                            else if (TabName == EnumResourceLabels.Last28Days || TabName == EnumResourceLabels.WeekToDate)
                            {
                                datevalueTv.Text = filteredStatus[startPrefferedMeasure].sdate + " vs " + filteredStatus[startPrefferedMeasure].edate;
                            }
                        }
                    }
                    // Tiles 2 and 3 are filled from the next entries when the page count reaches
                    // them. Otherwise their text and image are cleared so values from the previous
                    // page don't remain.
                    if (preferredMeasureCount > 1)
                    {
                        await DownloadManager.FromUrlImage(filteredStatus[startPrefferedMeasure + 1].imageurl, imageView2);
                        tvheading2.Text = filteredStatus[startPrefferedMeasure + 1].measuretext;
                        tvvalue2.Text = filteredStatus[startPrefferedMeasure + 1].measurevalue;
                    }
                    else
                    {
                        tvheading2.Text = string.Empty;
                        tvvalue2.Text = string.Empty;
                        imageView2.SetImageDrawable(null);
                    }

                    if (preferredMeasureCount > 2)
                    {
                        await DownloadManager.FromUrlImage(filteredStatus[startPrefferedMeasure + 2].imageurl, imageView3);
                        tvheading3.Text = filteredStatus[startPrefferedMeasure + 2].measuretext;
                        tvvalue3.Text = filteredStatus[startPrefferedMeasure + 2].measurevalue;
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
                new AlertService().ShowAlert(ex.Message, this);
            }
        }


        private void PickerDoneButtonPressed()
        {
            try
            {
                // storeModel and SelectedItem are the same object, so setting hierarchyID below
                // also changes that picker entry. That same object is what gets stored in
                // `dictionary`.
                string selectedLocationName = mPickerAdapter.SelectedItem.hierarchyName;
                StoreModel storeModel = mPickerAdapter.SelectedItem;

                if (mPickerAdapter.SelectedItem.hierarchyName == service.GetResourceValue(EnumResourceLabels.AllStore.ToString()))
                {
                    // When "all stores" is chosen, the search walks back from the previous row to
                    // row 0 for the nearest concrete store. Example: row 0 "North", row 1 "all",
                    // picking "all" on row 2 checks row 1, then uses row 0's ID and name.
                    if (dictionary.ContainsKey((this.pickerSelection - 1).ToString()))
                    {
                        int tempPickerSelection = this.pickerSelection - 1;
                        bool isValidStoreAvaliable = false;
                        for (; tempPickerSelection >= 0; tempPickerSelection--)
                        {
                            if (dictionary[tempPickerSelection.ToString()].hierarchyName != service.GetResourceValue(EnumResourceLabels.AllStore.ToString()))
                            {
                                isValidStoreAvaliable = true;
                                storeModel.hierarchyID = dictionary[tempPickerSelection.ToString()].hierarchyID;
                                selectedLocationName = dictionary[tempPickerSelection.ToString()].hierarchyName;
                                // Setting this to 0 makes the loop's decrement end the search
                                // after the first match.
                                tempPickerSelection = 0;
                            }
                        }
                        if (!isValidStoreAvaliable)
                        {
                            // When no earlier row holds a concrete store, or there is no previous
                            // row at all, the default hierarchy ID is used.
                            storeModel.hierarchyID = defaultHierarchyID;
                        }
                    }
                    else
                    {
                        storeModel.hierarchyID = defaultHierarchyID;
                    }
                }

                // Nothing is saved unless the child fetch for the chosen node succeeds.
                if (this.UpdateStores(storeModel, selectedLocationName))
                {
                    // The choice is saved in the session and in shared preferences. A nonzero
                    // LevelId then makes the next resume load from this store.
                    AppSession.User.StoreId = storeModel.hierarchyID;
                    AppSession.User.LevelId = storeModel.levelID;
                    ISharedPreferences pref = GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
                    pref.Edit().PutString("StoreId", storeModel.hierarchyID.ToString()).Commit();
                    pref.Edit().PutString("LevelId", storeModel.levelID.ToString()).Commit();
                    var currrentkey = this.pickerSelection.ToString();
                    if (dictionary.ContainsKey(currrentkey))
                    {
                        this.dictionary[currrentkey] = this.mPickerAdapter.SelectedItem;
                        // Rows after the changed one get the "all stores" label. Example: a change
                        // on row 1 of 3 relabels row 2. This renames the stored StoreModel objects
                        // in place.
                        for (int counter = this.pickerSelection + 1; counter < this.dictionary.Count; counter++)
                        {
                            this.dictionary[counter.ToString()].hierarchyName = service.GetResourceValue(EnumResourceLabels.AllStore.ToString());
                        }
                    }
                    else
                    {
                        this.dictionary.Add(currrentkey, this.mPickerAdapter.SelectedItem);
                    }

                    this.mAdapter.NotifyDataSetChanged();
                    // Stats reload for the new node on the current tab and page.
                    LoadDetails(this.CurrentTabName, storeModel.hierarchyID);
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Sets the location label, refetches the children of the chosen node and narrows the
        /// deeper levels. It returns whether the fetch was valid.
        /// </summary>
        private bool UpdateStores(StoreModel storeModel, string locationName)
        {
            SelectedStore = storeModel;
            if (locationName != service.GetResourceValue(EnumResourceLabels.AllStore.ToString()))
            {
                locationValueTv.Text = locationName;
            }
            else if (SelectedStore.hierarchyID == defaultHierarchyID)
            {
                if (AppSession.RequestCallback != null)
                {
                    locationValueTv.Text = AppSession.RequestCallback.Client;
                }
            }
            else
            {
                // The name lookup uses the list from before the refetch, so it searches the
                // children of the previous choice.
                StoreModel store = filteredStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                if (store != null)
                {
                    locationValueTv.Text = store.hierarchyName;
                }
            }

            // get child
            this.filteredStoreDetails = service.GetHierarchyStores(AppSession.User, storeModel.hierarchyID);
            if (!service.ValidateObject(this.filteredStoreDetails, this))
                return false;
            foreach (int level in storeLevels)
            {
                List<StoreModel> filteredModel = new List<StoreModel>();
                // Only levels deeper than the chosen store's level are replaced. Example: a choice
                // at level 2 with levels [1, 2, 3, 4] replaces 3 and 4 and keeps 1 and 2.
                if (this.SelectedStore.levelID < level)
                {
                    filteredModel = filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                    filteredDictionary[level.ToString()] = filteredModel;
                }
            }

            return this.filteredStoreDetails.IsValid;
        }

        private void UpdateStoreInitial(StoreModel parentModel)
        {
            // A null parent leaves filteredDictionary as LoadStores built it.
            if (parentModel != null)
            {
                StoreDetails initialData = service.GetHierarchyStores(AppSession.User, parentModel.hierarchyID);
                StoreDetails overallData = service.GetHierarchyStores(AppSession.User, 0);
                // get child
                foreach (int level in storeLevels)
                {
                    List<StoreModel> filteredModel = new List<StoreModel>();

                    // The parent's own level offers every store of that level from the whole tree,
                    // so it can be switched. Every other level offers only stores under the
                    // parent.
                    if (level == parentModel.levelID)
                    {
                        filteredModel = overallData.Stores.Where(row => row.levelID == level).ToList();
                    }
                    else
                    {
                        filteredModel = initialData.Stores.Where(row => row.levelID == level).ToList();
                    }
                    filteredDictionary[level.ToString()] = filteredModel;
                }
            }
        }
        #endregion
    }
}
