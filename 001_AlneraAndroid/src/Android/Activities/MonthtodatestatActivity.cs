/*
 * Shows month-to-date status measures for a store in a hierarchy, three measures per page, under a
 * Today tab and an MTD-vs-last-week tab, with a picker for changing the location level by level.
 * On resume, MonthProgressing fetches stats and store lists on a worker thread. Back on the UI
 * thread, LoadDetails renders the current page through LoadStatus and LoadStores builds the level
 * rows and picker lists. Choosing a store runs PickerDoneButtonPressed: it resolves an "All"
 * choice, narrows deeper levels through UpdateStores, saves the choice to the session and
 * preferences, and reloads the stats. storeLevels, dictionary and filteredDictionary are shared by
 * these paths, and LoadStores rebuilds all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using ALNERA.Services;
using ALNERA.Android.Common;
using ActionBar = Android.Support.V7.App.ActionBar;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Support.Design.Widget;
using AProgressBar = Android.Widget.ProgressBar;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "MonthtodatestatActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MonthtodatestatActivity : ALNERACompatActivity
    {
        RecyclerView.LayoutManager mLayoutManager;
        StoreSelectionAdapter mAdapter;
        PickerModelAdapterStore mPickerAdapter;
        RecyclerView mRecyclerView;       
        RecyclerView mPickerRecyclerView;
        LinearLayout pickerContainerView;
        LinearLayout topbuttonContinerView;
        LinearLayout filterContainerView;
        ImageView imageView1, imageView2, imageView3;
        TextView locationFooterHeader, dayFooterHeader, dateHeaderTv, datevalueTv, locationHeaderTv, locationValueTv, tvheading1,
            tvheading2, tvheading3, tvvalue1, tvvalue2, tvvalue3;
        Button pickerDone, pickerCancel, filterButton, topbutton1, topbutton2, selectedButton;
        StoreDetails filteredStoreDetails;
        /// <summary>
        /// Distinct level IDs taken from the overall store list, in order of first appearance; a
        /// row position in the level list is an index into this list.
        /// </summary>
        List<int> storeLevels;
        IUIService service;
        StatusDetails statusDetails;
        /// <summary>
        /// Maps a row position, as a string "0", "1", ..., to the store currently shown for that
        /// row; LoadStores fills it from selectedStoreDetails in order, so its keys start at "0"
        /// and run without gaps.
        /// </summary>
        Dictionary<string, StoreModel> dictionary;
        /// <summary>
        /// Maps a level ID, as a string, to the stores the picker offers for that level;
        /// UpdateStoreInitial and UpdateStores narrow these lists to the chosen branch of the
        /// hierarchy.
        /// </summary>
        Dictionary<string, List<StoreModel>> filteredDictionary;
        /// <summary>
        /// Row position whose picker is open; PickerDoneButtonPressed uses it to find which
        /// dictionary entry to replace and which later rows to reset.
        /// </summary>
        int pickerSelection;
        LinearLayout measureUpLayout, measureDownLayout;
        FrameLayout parentFrameLayout;
        /// <summary>
        /// Hierarchy ID used when an "All" choice has no named ancestor; LoadStores and
        /// UpdateStores show the client name for it instead of a store name.
        /// </summary>
        private const int defaultHierarchyID = 1;
        private StoreModel SelectedStore { get; set; }
        private ALNERAService.EnumResourceLabels CurrentTabName { get; set; }
        /// <summary>
        /// overallStoreDetails comes from hierarchy 0 and holds every store, initialStoreDetails
        /// holds the stores under the starting hierarchy, and selectedStoreDetails holds the chain
        /// of stores shown as rows.
        /// </summary>
        StoreDetails overallStoreDetails, initialStoreDetails, selectedStoreDetails;

        /// <summary>
        /// Only wires views and handlers and sets the initial tab state; data is loaded in
        /// OnResume, so returning to this screen fetches it again.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
                base.OnCreate(savedInstanceState);
                service = new UIService();
                FrameLayout parentLayout = (FrameLayout)this.FindViewById(Resource.Id.homecontainer);
                // Content is inflated into the homecontainer frame from the base layout rather
                // than set as the content view, so DeclareControls can only find its views after
                // this call.
                LayoutInflater.Inflate(Resource.Layout.monthToDateContent, parentLayout);
                FrameLayout backgroundFrame = FindViewById<FrameLayout>(Resource.Id.BackgtoundFrame);
                // Tapping the background outside the popups closes both the filter panel and the
                // picker.
                backgroundFrame.Click += delegate
                {
                    HideFilterandPickerView();
                };
                CurrentTabName = ALNERAService.EnumResourceLabels.Today;
                filteredStoreDetails = new StoreDetails();
                overallStoreDetails = new StoreDetails();
                initialStoreDetails = new StoreDetails();
                selectedStoreDetails = new StoreDetails();
                dictionary = new Dictionary<string, StoreModel>();
                filteredDictionary = new Dictionary<string, List<StoreModel>>();
                // Must run before any handler or tab setup below, because they all use the fields
                // it assigns.
                DeclareControls();
                selectedButton = topbutton1;
                filterContainerView.Visibility = ViewStates.Gone;
                topbutton1.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.Today.ToString());
                topbutton2.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.MTDLW.ToString());
                // Today starts selected; the color argument is not used by
                // ChangeTabBackgroundColor, which picks drawables by button ID and selection.
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(144, 144, 144), false);
                imageView1.SetImageResource(Resource.Drawable.nomeasure);
                imageView2.SetImageResource(Resource.Drawable.nomeasure2);
                imageView3.SetImageResource(Resource.Drawable.nomeasure3);
                mLayoutManager = new LinearLayoutManager(this);
                selectedButton = topbutton1;
                filterContainerView.Visibility = ViewStates.Gone;
                CurrentPageNumber = 0;
                mRecyclerView.SetLayoutManager(mLayoutManager);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                // Vertical swipes page through the measures: a Bottom swipe goes to the previous
                // page and a Top swipe goes to the next page, each followed by a redraw of the
                // current tab.
                GestureListener gestureListener = new GestureListener(this);
                gestureListener.swipeEvent += (sender, swipe) =>
                {
                    if (swipe == SwipeDirection.Bottom)
                        SwipeDownRequest();
                    else if (swipe == SwipeDirection.Top)
                        SwipeUpRequest();
                };
                parentFrameLayout.SetOnTouchListener(new OnSwipeTouchListener(this, gestureListener));
                pickerCancel.Click += delegate
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };
                // Applies the picker choice before hiding the picker; PickerDoneButtonPressed
                // reports its own errors in an alert.
                pickerDone.Click += delegate
                {
                    try
                    {
                        PickerDoneButtonPressed();
                        pickerContainerView.Visibility = ViewStates.Gone;
                    }
                    catch
                    {

                    }
                };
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
                // Clearing the transformation method keeps the button text in its resource casing
                // instead of the button's default all-caps display.
                pickerCancel.TransformationMethod = null;
                pickerDone.TransformationMethod = null;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Fetches on a new thread behind a modal spinner, then renders on the UI thread; the
        /// dialog is dismissed on both the success path and the exception path so it cannot stay on
        /// screen.
        /// </summary>
        private void MonthProgressing()
        {
            var progressDialog = ProgressDialog.Show(this, "", "Please wait...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            new Thread(new ThreadStart(delegate
            {
                statusDetails = service.GetMonthToDateStats(AppSession.User, AppSession.User.StoreId);
                // A nonzero LevelId means a store was chosen in the picker, which saves StoreId
                // and LevelId, so that store is the starting point; otherwise the session filter's
                // hierarchy is used.
                if (AppSession.User.LevelId != 0)
                {

                    overallStoreDetails = service.GetHierarchyStores(AppSession.User, 0);
                    initialStoreDetails = service.GetHierarchyStores(AppSession.User, AppSession.User.StoreId);
                    selectedStoreDetails = service.GetHierarchyUserStore(AppSession.User, AppSession.User.StoreId);
                }else{
                    overallStoreDetails = service.GetHierarchyStores(AppSession.User, 0);
                    initialStoreDetails = service.GetHierarchyStores(AppSession.User, AppSession.User.FilterData.HierarchyID);
                    selectedStoreDetails = service.GetHierarchyUserStore(AppSession.User, AppSession.User.FilterData.HierarchyID);
                }
                RunOnUiThread(() =>
                {
                    try
                    {
                        // LoadDetails fetches the stats again for StoreId, replacing the value set
                        // on the worker thread, and store lists are built only when that result is
                        // valid.
                        if (LoadDetails(this.CurrentTabName, AppSession.User.StoreId))
                        {
                            if (AppSession.User.LevelId != 0)
                            {
                                LoadStores(AppSession.User.StoreId, AppSession.User.LevelId);
                            }else{
                                LoadStores(AppSession.User.FilterData.HierarchyID, AppSession.User.FilterData.LevelID);
                            }
                            
                        }
                        progressDialog.Dismiss();
                    }
                    catch (Exception ex)
                    {
                        progressDialog.Dismiss();
                    }
                });
            })).Start();
        }

        /// <summary>
        /// Switches to the MTD-vs-last-week stats; the page number is kept, so the same page index
        /// is shown for the new tab.
        /// </summary>
        private void SelectTab2(object sender)
        {
            try
            {
                HideFilterandPickerView();
                // The previous button is deselected before the sender takes its place, so exactly
                // one tab button is marked selected.
                selectedButton.Selected = false;
                selectedButton = (Button)sender;
                selectedButton.Selected = true;
                ChangeTabBackgroundColor(topbutton2, Color.Rgb(31, 73, 125), true);
                ChangeTabBackgroundColor(topbutton1, Color.Rgb(144, 144, 144), false);
                LoadStatus(ALNERAService.EnumResourceLabels.MTDLW);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Mirror of SelectTab2 for the Today tab.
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
                LoadStatus(ALNERAService.EnumResourceLabels.Today);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Toggles the filter panel, always closing the picker first so the two popups never show
        /// together.
        /// </summary>
        private void PopupFilter()
        {
            pickerContainerView.Visibility = ViewStates.Gone; //reset the picker popup 
            if (filterContainerView.Visibility == ViewStates.Visible)
                filterContainerView.Visibility = ViewStates.Gone;
            else
                filterContainerView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Moves to the previous page, stopping at page 0, and redraws even when the page did not
        /// change.
        /// </summary>
        private void SwipeDownRequest()
        {
            try
            {
                if (CurrentPageNumber != 0)
                {
                    CurrentPageNumber = CurrentPageNumber - 1;
                }
                LoadStatus(CurrentTabName);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Moves to the next page only while below the last index; for example, with
        /// TotalPageNumber 3 the page stops at 2. TotalPageNumber is set by LoadStatus, so before
        /// the first render it is 0 and no move happens.
        /// </summary>
        private void SwipeUpRequest()
        {
            try
            {

                if (CurrentPageNumber < TotalPageNumber - 1)
                {
                    CurrentPageNumber = CurrentPageNumber + 1;
                }
                LoadStatus(CurrentTabName);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Looks up every view used by the activity; the filter button is hidden unless the session
        /// filter data allows it.
        /// </summary>
        private void DeclareControls()
        {

            parentFrameLayout = FindViewById<FrameLayout>(Resource.Id.frameLayoutMTDstats);
            mRecyclerView = FindViewById<RecyclerView>(Resource.Id.scorecard_recyclerView);
            mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.picker_recyclerView);
            pickerContainerView = FindViewById<LinearLayout>(Resource.Id.llPickerContainer);
            topbuttonContinerView = FindViewById<LinearLayout>(Resource.Id.parent_linear);
            filterContainerView = FindViewById<LinearLayout>(Resource.Id.filterContainer);
            imageView1 = FindViewById<ImageView>(Resource.Id.imageView1);
            imageView2 = FindViewById<ImageView>(Resource.Id.imageView2);
            imageView3 = FindViewById<ImageView>(Resource.Id.imageView3);
            pickerDone = FindViewById<Button>(Resource.Id.pickerDone);
            pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel);
            filterButton = FindViewById<Button>(Resource.Id.btnFilter);
            topbutton1 = FindViewById<Button>(Resource.Id.topbutton1);
            topbutton2 = FindViewById<Button>(Resource.Id.topbutton2);
            measureUpLayout = FindViewById<LinearLayout>(Resource.Id.up_measure_layout);
            measureDownLayout = FindViewById<LinearLayout>(Resource.Id.down_measure_layout);
            datevalueTv = FindViewById<TextView>(Resource.Id.date_valueTv);
            locationValueTv = FindViewById<TextView>(Resource.Id.location_valueTv);
            tvheading1 = FindViewById<TextView>(Resource.Id.tvheading1);
            tvheading2 = FindViewById<TextView>(Resource.Id.tvheading2);
            tvheading3 = FindViewById<TextView>(Resource.Id.tvheading3);
            tvvalue1 = FindViewById<TextView>(Resource.Id.tvvalue1);
            tvvalue2 = FindViewById<TextView>(Resource.Id.tvvalue2);
            tvvalue3 = FindViewById<TextView>(Resource.Id.tvvalue3);
            if(AppSession.User.FilterData.ShowFilter)
            filterButton.Visibility = ViewStates.Visible;
            else
            filterButton.Visibility = ViewStates.Gone;

            locationFooterHeader = FindViewById<TextView>(Resource.Id.footer_locationTV);
            dayFooterHeader = FindViewById<TextView>(Resource.Id.footer_dayTV);
            // Footer labels come from localized resources, each with a colon appended.
            locationFooterHeader.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.WebrptLocationLabel.ToString())+" : ";
            dayFooterHeader.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.UIPeriod.ToString())+"  : ";
        }

        /// <summary>
        /// Narrows the picker lists to the first selected store's branch. At that store's own
        /// level, every store of that level stays choosable so the user can switch siblings. At
        /// other levels, only stores under that store remain. A null model leaves
        /// filteredDictionary as LoadStores built it.
        /// </summary>
        private void UpdateStoreInitial(StoreModel parentModel)
        {
            if (parentModel != null)
            {
                // Two service calls: hierarchy 0 gives the full store set, and the parent's ID
                // gives its branch.
                StoreDetails parentStoreDetails = service.GetHierarchyStores(AppSession.User, parentModel.hierarchyID);
                StoreDetails allStoreDetails = service.GetHierarchyStores(AppSession.User, 0);
                foreach (var level in storeLevels)
                {
                    List<StoreModel> stores = new List<StoreModel>();
                    if (level == parentModel.levelID)
                    {
                        stores = allStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                    }
                    else
                    {
                        stores = parentStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                    }

                    filteredDictionary[level.ToString()] = stores;
                }
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                MonthProgressing();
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

        /// <summary>
        /// Sets the location label from the selected store chain, then rebuilds storeLevels,
        /// filteredDictionary and dictionary from scratch, and attaches a new row adapter. storeID
        /// is not read here; levelID picks the starting row.
        /// </summary>
        private void LoadStores(int storeID, int levelID)
        {
            service.ValidateObject(overallStoreDetails, this);
            service.ValidateObject(selectedStoreDetails, this);
           
            // The starting store is the first one in the selected chain whose level matches
            // levelID; when the chain has exactly one store, that store is used whatever its
            // level.
            var firstModel = selectedStoreDetails.Stores.Where(arg1 => arg1.levelID == levelID).FirstOrDefault();

            if (selectedStoreDetails.Stores.Count == 1)
            {
                firstModel = selectedStoreDetails.Stores.FirstOrDefault();
            }
            else if (selectedStoreDetails.Stores.Count == 0)
            {
                if (AppSession.RequestCallback != null)
                {
                    locationValueTv.Text = AppSession.RequestCallback.Client;
                }
            }
            if (firstModel != null)
            {
                SelectedStore = firstModel;
                // A real store name is shown as is. For the "All" entry, the label falls back to
                // the client name when the ID is the default hierarchy, or to the matching name in
                // initialStoreDetails otherwise.
                if (SelectedStore.hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.LeftNav_Trending_All.ToString()))
                { locationValueTv.Text = SelectedStore.hierarchyName; }
                else
                {
                    if (SelectedStore.hierarchyID == defaultHierarchyID)
                    {
                        if (AppSession.RequestCallback != null)
                        {
                            locationValueTv.Text = AppSession.RequestCallback.Client;
                        }
                    }
                    else
                    {
                        var iniModel = initialStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                        if (iniModel != null)
                        {
                            locationValueTv.Text = iniModel.hierarchyName;
                        }
                    }

                }

            }
            else if (selectedStoreDetails.Stores.Count != 0 || AppSession.RequestCallback == null)
            {
                var selectedModel = AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
                string locationSelected = selectedModel != null ? selectedModel.Name : string.Empty;
              locationValueTv.Text = locationSelected;
            }
            storeLevels = overallStoreDetails.Stores.Select(row => row.levelID).Distinct().ToList();
            // Both maps are cleared before refilling, because the loops below use Add, which would
            // throw on keys left from an earlier load.
            dictionary.Clear();
            filteredDictionary.Clear();

            // Every level starts with all of its stores choosable; UpdateStoreInitial then narrows
            // these lists.
            foreach (var level in storeLevels)
            {
                List<StoreModel> stores = new List<StoreModel>();
                stores = overallStoreDetails.Stores.Where(row => row.levelID == level).ToList();
                filteredDictionary.Add(level.ToString(), stores);
            }
            filteredStoreDetails = initialStoreDetails;
            int count = 0;
            int levelIDDefault = AppSession.User.FilterData.LevelID;
            if (AppSession.User.LevelId != 0) {
                levelIDDefault = AppSession.User.LevelId;
            }
            // Row positions follow the order of the selected chain: with a chain of region,
            // district and store, dictionary holds "0" for the region, "1" for the district and
            // "2" for the store.
            foreach (var store in selectedStoreDetails.Stores)
            {
                dictionary.Add(count.ToString(), store);
                count++;
            }

            UpdateStoreInitial(selectedStoreDetails.Stores.FirstOrDefault());
            // The adapter shows one row per distinct level and reads each row's current store from
            // dictionary, so later edits to dictionary show after NotifyDataSetChanged.
            mAdapter = new StoreSelectionAdapter(storeLevels.Count, dictionary, overallStoreDetails.Stores);
            mAdapter.ItemClick += OnItemClick;
            mRecyclerView.SetAdapter(mAdapter);
        }

        /// <summary>
        /// Opens the picker for the tapped row. The row position is mapped to a level through
        /// storeLevels, and that level's list from filteredDictionary is offered.
        /// </summary>
        void OnItemClick(object sender, int position)
        {
            try
            {
                pickerContainerView.Visibility = ViewStates.Visible;
                pickerSelection = position;
                List<StoreModel> storeModels = filteredDictionary[storeLevels[position].ToString()];

                int selectedItem = 0;
                // Preselects the row's current store when it is a named store present in
                // filteredStoreDetails; the match is by hierarchy ID, and the index is then found
                // by name. If there is no match, selectedItem stays 0 and the first entry is
                // preselected.
                if (dictionary.ContainsKey(position.ToString()))
                {
                    var selectedItemModel = filteredStoreDetails.Stores.Where(arg1 => arg1.hierarchyID == dictionary[position.ToString()].hierarchyID && dictionary[position.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.LeftNav_Trending_All.ToString())).FirstOrDefault();
                    if (selectedItemModel != null)
                    {
                        selectedItem = storeModels.FindIndex(a => a.hierarchyName == selectedItemModel.hierarchyName);
                    }
                }

                // A new picker adapter and handler are created on each open, so the Done handler
                // always reads the adapter of the latest open.
                mPickerAdapter = new PickerModelAdapterStore(storeModels, selectedItem);
                mPickerAdapter.ItemClick += OnPickerItemClick;
                mPickerRecyclerView.SetAdapter(mPickerAdapter);
                mPickerRecyclerView.GetLayoutManager().ScrollToPosition(selectedItem);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Only moves the highlight; nothing is applied until Done is pressed.
        /// </summary>
        void OnPickerItemClick(object sender, int position)
        {
            mPickerAdapter.LastSelectedIndex = position;
            mPickerAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Fetches stats for the given store synchronously on the calling thread and redraws the
        /// tab when validation passes. It returns the result's IsValid, which the callers use to
        /// decide whether to continue.
        /// </summary>
        private bool LoadDetails(ALNERAService.EnumResourceLabels TabName, int storeId)
        {
            statusDetails = service.GetMonthToDateStats(AppSession.User, storeId);
            if (service.ValidateObject(statusDetails, this))
            {
                LoadStatus(TabName);
            }
            return statusDetails.IsValid;
        }

        /// <summary>
        /// Page count for the current measure setting, recomputed on each LoadStatus call.
        /// </summary>
        private int TotalPageNumber { get; set; }
        /// <summary>
        /// Zero-based page index shared by both tabs and changed only by swipes.
        /// </summary>
        private int CurrentPageNumber { get; set; }
        /// <summary>
        /// Shows up to three measures of the chosen tab for the current page. The page count comes
        /// from PreferredSelectedMeasure divided by three and rounded up. Nothing is drawn when
        /// there are no stats or the measure count is not positive. Errors, including failed image
        /// loads, are shown in an alert.
        /// </summary>
        private async void LoadStatus(ALNERAService.EnumResourceLabels TabName)
        {
            try
            {
                var pageSize = 3;

                CurrentTabName = TabName;
                if (statusDetails.StatusList != null && statusDetails.StatusList.Count > 0 && AppSession.User.PreferredSelectedMeasure > 0)
                {
                    // Entries are matched to the tab by comparing their name with the enum name,
                    // so Today and MTDLW entries share one list.
                    List<StatusModel> statusList = statusDetails.StatusList.Where(i => i.name == TabName.ToString()).ToList();
                    double pageCount = Math.Ceiling((double)AppSession.User.PreferredSelectedMeasure / pageSize);
                    TotalPageNumber = Convert.ToInt32(pageCount);
                    // Full pages show three measures; the last page shows the remainder. For
                    // example, 7 measures give ceil(7/3) = 3 pages, and on page 2 loopCount is 7 %
                    // 3 = 1 with startCount 6, so only the first slot is filled. With 6 measures
                    // the remainder is 0, so the last page shows all three.
                    int loopCount = ((TotalPageNumber - 1) == CurrentPageNumber) ? (AppSession.User.PreferredSelectedMeasure % pageSize == 0 ? pageSize : (AppSession.User.PreferredSelectedMeasure % pageSize)) : pageSize;
                    int startCount = CurrentPageNumber * pageSize;
                    if (statusList.Count>0) {
                        if (AppSession.User.PreferredSelectedMeasure > 0 || AppSession.User.PreferredSelectedMeasure == -1)
                        {
                            await DownloadManager.FromUrlImage(statusList[startCount].imageurl, imageView1);
                            tvheading1.Text = statusList[startCount].measuretext;
                            tvvalue1.Text = statusList[startCount].measurevalue;
                            var yesterday = DateTime.Today.AddDays(-1);
                            // Today shows one date, while the MTDLW tab shows the compared range
                            // as start date "vs" end date.
                            if (TabName == ALNERAService.EnumResourceLabels.Today)
                            {
                                datevalueTv.Text = statusList[startCount].sdate;
                            }
                            else if (TabName == ALNERAService.EnumResourceLabels.MTDLW)
                            {
                                datevalueTv.Text = statusList[startCount].sdate + " vs " + statusList[startCount].edate;
                            }
                        }
                    }
                 
                    // Slots two and three are filled only when this page has that many measures;
                    // otherwise their text and image are cleared so values from the previous page
                    // do not remain.
                    if (loopCount > 1)
                    {
                        await DownloadManager.FromUrlImage(statusList[startCount + 1].imageurl, imageView2);
                        tvheading2.Text = statusList[startCount + 1].measuretext;
                        tvvalue2.Text = statusList[startCount + 1].measurevalue;
                    }
                    else
                    {
                        tvheading2.Text = string.Empty; 
                        tvvalue2.Text = string.Empty;
                        imageView2.SetImageDrawable(null);
                    }

                    if (loopCount > 2)
                    {
                        await DownloadManager.FromUrlImage(statusList[startCount + 2].imageurl, imageView3);
                        tvheading3.Text = statusList[startCount + 2].measuretext;
                        tvvalue3.Text = statusList[startCount + 2].measurevalue;
                    }
                    else {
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

        /// <summary>
        /// Makes storeModel the current selection and updates the location label the same way
        /// LoadStores does, but looks "All" names up in filteredStoreDetails. It then fetches the
        /// chosen store's branch. Returns false when that fetch fails validation, before any picker
        /// list is changed.
        /// </summary>
        private bool UpdateStores(StoreModel storeModel, string locationName)
        {
            SelectedStore = storeModel;
            if (locationName != service.GetResourceValue(ALNERAService.EnumResourceLabels.LeftNav_Trending_All.ToString()))
            {
                locationValueTv.Text = locationName;
            }
            else
            {
                if (SelectedStore.hierarchyID == defaultHierarchyID)
                {
                    if (AppSession.RequestCallback != null)
                    {
                        locationValueTv.Text = AppSession.RequestCallback.Client;
                    }
                }
                else
                {                    
                    var iniModel = filteredStoreDetails.Stores.Where(arg => arg.hierarchyID == SelectedStore.hierarchyID).FirstOrDefault();
                    if (iniModel != null)
                    {
                        locationValueTv.Text = iniModel.hierarchyName;
                    }
                }

            }
            filteredStoreDetails = service.GetHierarchyStores(AppSession.User, storeModel.hierarchyID);
            if (!service.ValidateObject(filteredStoreDetails, this))
                return false;
            foreach (var level in storeLevels)
            {
                List<StoreModel> stores = new List<StoreModel>();
                // Only levels deeper than the selected store, meaning those with a greater level
                // ID, are narrowed to its branch; the selected level and the levels above it keep
                // their lists.
                if (SelectedStore.levelID < level)
                {
                    stores = filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();

                    filteredDictionary[level.ToString()] = stores;
                }
            }
            return filteredStoreDetails.IsValid;
        }

        /// <summary>
        /// Tab 1 uses left-rounded drawables and every other button uses right-rounded ones, each
        /// switched between a selected and an unselected version.
        /// </summary>
        private void ChangeTabBackgroundColor(Button button, Color color, bool isSelected)
        {
            var id = button.Id;
            if (id == Resource.Id.topbutton1)
            {
                button.Background = isSelected ? Resources.GetDrawable(Resource.Drawable.cancelborderleft) : Resources.GetDrawable(Resource.Drawable.nocolorleftround);
            }
            else
            {
                button.Background = isSelected ? Resources.GetDrawable(Resource.Drawable.cancelboyderright) : Resources.GetDrawable(Resource.Drawable.grayrightround);
            }
        }

        /// <summary>
        /// Applies the picker choice. An "All" choice is resolved to the nearest named store in an
        /// earlier row. UpdateStores narrows the lists, and only on success is the choice saved to
        /// the session and preferences, the rows updated, and the stats reloaded.
        /// </summary>
        private void PickerDoneButtonPressed()
        {
            try
            {
                string locationName = mPickerAdapter.SelectedItem.hierarchyName;
                StoreModel storeModel = mPickerAdapter.SelectedItem;
                if (mPickerAdapter.SelectedItem.hierarchyName == service.GetResourceValue(ALNERAService.EnumResourceLabels.LeftNav_Trending_All.ToString()))
                {
                    // Walks back from the row above the picked one to row 0 for the nearest store
                    // that is not "All". For example, with pickerSelection 2, row "1" set to "All"
                    // and row "0" named, row "0"'s ID is used. Picking in row 0 has no earlier
                    // row, so the default hierarchy ID is used.
                    if (dictionary.ContainsKey(Convert.ToString(pickerSelection - 1)))
                    {
                        bool found = false;
                        int i = pickerSelection - 1;
                        for (; i >= 0; i--)
                        {
                            if (dictionary[i.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.LeftNav_Trending_All.ToString()))
                            {
                                found = true;
                                storeModel.hierarchyID = dictionary[i.ToString()].hierarchyID;
                                locationName = dictionary[i.ToString()].hierarchyName;
                                // Setting i to 0 lets the loop's decrement bring it to -1, which
                                // ends the search at the first match.
                                i = 0;
                            }
                        }
                        if (!found)
                            storeModel.hierarchyID = defaultHierarchyID;
                    }
                    else
                    {
                        storeModel.hierarchyID = defaultHierarchyID;
                    }
                }
                
                if (this.UpdateStores(storeModel, locationName))
                {
                    // The choice is saved to the session and to a private shared-preferences file.
                    // MonthProgressing then starts from this store while LevelId is nonzero.
                    AppSession.User.StoreId = storeModel.hierarchyID;
                    AppSession.User.LevelId = storeModel.levelID;
                    var prefs = this.GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
                    prefs.Edit().PutString("StoreId", storeModel.hierarchyID.ToString()).Commit();
                    prefs.Edit().PutString("LevelId", storeModel.levelID.ToString()).Commit();
                    string key = pickerSelection.ToString();
                    if (dictionary.ContainsKey(key))
                    {
                        dictionary[key] = mPickerAdapter.SelectedItem;
                        // Rows after the changed one are renamed to the "All" label, since their
                        // old stores may lie outside the new branch. Their hierarchy IDs are left
                        // as they were.
                        for (int i = pickerSelection + 1; i < dictionary.Count; i++)
                        {
                            dictionary[i.ToString()].hierarchyName = service.GetResourceValue(ALNERAService.EnumResourceLabels.LeftNav_Trending_All.ToString());
                        }
                    }
                    else
                    {
                        dictionary.Add(key, mPickerAdapter.SelectedItem);
                    }
                    // Redraws the level rows and then fetches stats for the new store, which also
                    // redraws the current tab.
                    mAdapter.NotifyDataSetChanged();
                    LoadDetails(CurrentTabName, storeModel.hierarchyID);
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }
    }
}
