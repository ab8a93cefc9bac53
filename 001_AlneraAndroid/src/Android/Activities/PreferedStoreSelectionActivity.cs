/*
 * Lets the user narrow a store hierarchy level by level and submit one store as preferred.
 * LoadStores fetches the hierarchy, groups the stores by levelID and gives each level a list
 * headed by a Select All entry with hierarchyID 0. filteredDictionary holds those lists keyed by
 * level, and dictionary holds each row's current choice keyed by row index. Tapping a row opens a
 * picker over that level's list. Done resolves the choice, fetches the stores under it and
 * rebuilds the lists for deeper levels. Submit accepts only a selection whose levelOrderID is 6,
 * saves it and opens the landing page.
 */
namespace ALNERA.Android.Activities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Android.App;
    using global::Android.Content;
    using global::Android.OS;
    using global::Android.Runtime;
    using global::Android.Support.V7.Widget;
    using global::Android.Text.Method;
    using global::Android.Views;
    using global::Android.Widget;
    using global::ALNERA.Android.Common;
    using global::ALNERA.Services;
    using global::ALNERA.Services.Common;
    using EnumResourceLabels = global::ALNERA.Services.ALNERAService.EnumResourceLabels;
    using Resource = global::ALNERA.Android.Resource;

    /// <summary>
    /// Prefered store selection.
    /// </summary>
    [Activity(Label = "PreferedStoreSelectionActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PreferedStoreSelectionActivity : Activity
    {
        /// <summary>
        /// The alert service.
        /// </summary>
        private IAlertService alertService;

        /// <summary>
        /// Service
        /// </summary>
        private IUIService service;

        /// <summary>
        /// The filtered store details.
        /// </summary>
        private StoreDetails filteredStoreDetails;

        /// <summary>
        /// The store levels.
        /// </summary>
        private List<int> storeLevels;

        /// <summary>
        /// The dictionary.
        /// </summary>
        private Dictionary<string, StoreModel> dictionary;

        /// <summary>
        /// Gets or sets the selected store.
        /// </summary>
        /// <value>The selected store.</value>
        private StoreModel SelectedStore { get; set; }

        /// <summary>
        /// The filtered dictionary.
        /// </summary>
        private Dictionary<string, List<StoreModel>> filteredDictionary;

		/// <summary>
		/// Recycler view.
		/// </summary>
        private RecyclerView mRecyclerView;

		/// <summary>
		/// Picker recycler view.
		/// </summary>
        private RecyclerView mPickerRecyclerView;

		/// <summary>
		/// Recycler view layout.
		/// </summary>
        private RecyclerView.LayoutManager mLayoutManager;

		/// <summary>
		/// Prefered store selection adapter.
		/// </summary>
        private StoreSelectionAdapter mAdapter;

		/// <summary>
		/// Picker model adapter.
		/// </summary>
        private PickerModelAdapterStore mPickerAdapter;

		/// <summary>
		/// The picker selection.
		/// </summary>
        private int pickerSelection;

		/// <summary>
		/// The hierarchy selection.
		/// </summary>
        private int hierarchySelection;

		/// <summary>
		/// Picker view container.
		/// </summary>
        private LinearLayout pickerContainerView;

		/// <summary>
		/// Top linear layout container.
		/// </summary>
        private LinearLayout topLinearLayout;

		/// <summary>
		/// Title label.
		/// </summary>
        private TextView titleLabel;

		/// <summary>
		/// Button on picker view.
		/// </summary>
        private Button pickerDone, pickerCancel;

		/// <summary>
		/// Submit button.
		/// </summary>
        private Button submit;

		/// <summary>
		/// Select URL button.
		/// </summary>
        private Button enterUrl;

        /// <summary>
        /// Checked by checkNetWork during setup and again before submitting.
        /// </summary>
        private global::ALNERA.Services.Common.IInternetAvailability internetAvailability;

		/// <summary>
		/// Toggles back button exit or not.
		/// </summary>
        private bool doubleBackToExitPressedOnce = false;

        /// <summary>
        /// Raises the create event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen | global::Android.Views.WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.PreferedStoreSelectionPage);
            this.alertService = new AlertService();
            this.service = new UIService();

            // Starts empty. LoadStores replaces it with the first response and UpdateStores with
            // each narrowed one. OnItemClick searches it to place the picker on the current
            // choice.
            this.filteredStoreDetails = new StoreDetails();
            this.dictionary = new Dictionary<string, StoreModel>();
            this.filteredDictionary = new Dictionary<string, List<StoreModel>>();
            this.internetAvailability = new global::ALNERA.Services.Common.InternetAvailability();

            try
            {
                // If the host is unreachable, the network screen is started with the task cleared,
                // but the setup below still runs.
                this.checkNetWork();
                this.mRecyclerView = FindViewById<RecyclerView>(Resource.Id.storeSelectionRecyclerview);

                this.mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.pickerRecyclerview);
                this.pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
                this.topLinearLayout = FindViewById<LinearLayout>(Resource.Id.topLinearLayout);

                this.pickerDone = FindViewById<Button>(Resource.Id.pickerDone);
                this.pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel);

                this.submit = FindViewById<Button>(Resource.Id.submit);
                this.enterUrl = FindViewById<Button>(Resource.Id.enterUrl);
                this.titleLabel = FindViewById<TextView>(Resource.Id.titleLabel);
                titleLabel.Text = service.GetResourceValue(EnumResourceLabels.STORESELECTION.ToString());
                submit.Text = service.GetResourceValue(EnumResourceLabels.SUBMIT.ToString());
                enterUrl.Text = service.GetResourceValue(EnumResourceLabels.UPDATESERVERADDRESS.ToString());

                this.mLayoutManager = new LinearLayoutManager(this);
                // LoadStores sets the row adapter, and the layout manager is attached right after
                // it.
                LoadStores();
                this.mRecyclerView.SetLayoutManager(mLayoutManager);
                this.mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                // Cancel only hides the picker. The row choices and level lists stay as they were.
                this.pickerCancel.Click += delegate
                {
                    this.pickerContainerView.Visibility = ViewStates.Gone;
                    this.topLinearLayout.Visibility = ViewStates.Visible;
                };

                // Done hides the picker before the selection is resolved, so any error alert
                // appears over the row list.
                pickerDone.Click += delegate
                {
                    this.pickerContainerView.Visibility = ViewStates.Gone;
                    this.topLinearLayout.Visibility = ViewStates.Visible;
                    this.PickerDoneButtonPressed();
                };

                this.enterUrl.Click += delegate
                {
                    this.EnterURLCommand();
                };

                this.submit.Click += delegate 
                {
                    this.SubmitSelectedStore();
                };

                // Clearing the transformation method shows the picker button labels as given,
                // instead of in the button's default all-caps.
                this.pickerCancel.TransformationMethod = null;
                this.pickerDone.TransformationMethod = null;
            }
            catch (Exception ex)
            {
                this.alertService.ShowAlert(ex.Message, this);
            }
        }
        

        /// <summary>
        /// Starting NetworkActivity does not stop the caller, which carries on after this returns.
        /// </summary>
        private void checkNetWork()
        {
            if (!internetAvailability.IsHostReachable())
            {
                var internetIntent = new Intent(this, typeof(NetworkActivity));

                internetIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);

                this.StartActivity(internetIntent);
            }
        }

        /// <summary>
        /// Loads the stores.
        /// </summary>
        private void LoadStores()
        {
            try
            {
                // Hierarchy ID 0 requests the first, unnarrowed list. The levels found in this
                // response fix the number of rows for the life of the screen.
                StoreDetails storeDetails = this.service.GetHierarchyStores(AppSession.User, 0);
                this.service.ValidateObject(storeDetails, this);
                if (storeDetails.Stores != null)
                {
                    // Distinct keeps the first-seen order, which becomes the row order. For
                    // example, stores with levels 1, 1, 2, 3 give rows 0, 1 and 2 for levels 1, 2
                    // and 3.
                    this.storeLevels = storeDetails.Stores.Select(row => row.levelID).Distinct().ToList();

                    if (this.storeLevels != null)
                    {
                        var count = 0;
                        foreach (var level in this.storeLevels)
                        {
                            List<StoreModel> filteredModels = new List<StoreModel>();

                            // Each level was taken from these same stores, so this list always has
                            // at least one entry for filteredModels[0].
                            filteredModels = storeDetails.Stores.Where(row => row.levelID == level).ToList();

                            var selectAllModel = new StoreModel()
                            {
                                hierarchyID = 0,
                                hierarchyName = this.service.GetResourceValue(EnumResourceLabels.SELECTALL.ToString()),
                                labelText = filteredModels[0].labelText,
                                levelID = filteredModels[0].levelID
                            };

                            // The Select All entry at index 0 carries hierarchyID 0 plus the
                            // level's label and levelID, so the picker lists it first.
                            filteredModels.Insert(0, selectAllModel);

                            // filteredDictionary is keyed by levelID text and dictionary by row
                            // index text. The same Select All object starts as both the list head
                            // and the row's choice.
                            this.filteredDictionary.Add(level.ToString(), filteredModels);
                            this.dictionary.Add(count.ToString(), selectAllModel);
                            count++;
                        }

                        this.filteredStoreDetails = storeDetails;

                        this.mAdapter = new StoreSelectionAdapter(this.storeLevels.Count, this.dictionary, storeDetails.Stores);

                        this.mAdapter.ItemClick += OnItemClick;
                        mRecyclerView.SetAdapter(mAdapter);
                    }
                }
                else
                {
                    this.alertService.ShowAlert(this.service.GetResourceValue(EnumResourceLabels.NOSTORESFOUND.ToString()), this);
                }
            }
            catch (Exception ex)
            {
                this.alertService.ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Raises the item click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="position">Position.</param>
        private void OnItemClick(object sender, int position)
        {
            try
            {
                this.topLinearLayout.Visibility = ViewStates.Gone;
                this.pickerContainerView.Visibility = ViewStates.Visible;

                // The row position indexes storeLevels to find that row's level and then its
                // current list.
                var storeList = this.filteredDictionary[this.storeLevels[position].ToString()];

                int currentIndex = 0;
                // A real choice is found in filteredStoreDetails by hierarchyID, then in the list
                // by name. When the row holds Select All, or no store with that ID is present, the
                // picker starts at index 0.
                if (this.dictionary.ContainsKey(position.ToString()))
                {
                    var selectedItemModel = this.filteredStoreDetails.Stores
                        .Where(arg1 => arg1.hierarchyID == this.dictionary[position.ToString()].hierarchyID 
                               && this.dictionary[position.ToString()].hierarchyName != this.service.GetResourceValue(EnumResourceLabels.SELECTALL.ToString())).FirstOrDefault();

                    if (selectedItemModel != null)
                    {
                        currentIndex = storeList.FindIndex(a => a.hierarchyName == selectedItemModel.hierarchyName);
                    }
                }

				// Records which row the picker edits, and PickerDoneButtonPressed reads it.
				this.pickerSelection = position;
                // A new picker adapter is built on every tap, starting its highlight at
                // currentIndex.
                this.mPickerAdapter = new PickerModelAdapterStore(storeList, currentIndex);
                this.mPickerAdapter.ItemClick += OnPickerItemClick;
                this.mPickerRecyclerView.SetAdapter(mPickerAdapter);

                this.hierarchySelection = position;

                this.mPickerRecyclerView.GetLayoutManager().ScrollToPosition(currentIndex);
            }
            catch
            { }
        }

        /// <summary>
        /// Raises the picker item click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="position">Position.</param>
        private void OnPickerItemClick(object sender, int position)
        {
            // Only the highlight moves here. Nothing is applied until Done is pressed.
            this.mPickerAdapter.LastSelectedIndex = position;
            this.mPickerAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Pickers the button pressed.
        /// </summary>
        private void PickerDoneButtonPressed()
        {
            try
            {
                var storeModel = this.mPickerAdapter.SelectedItem;
                // Picking Select All stands for everything under the nearest real choice above
                // this row, so its hierarchyID is replaced by that choice's ID.
                if (this.mPickerAdapter.SelectedItem.hierarchyName == this.service.GetResourceValue(EnumResourceLabels.SELECTALL.ToString())) // For Select all case
                {
                    // The key for the row above is missing only on row 0, because LoadStores adds
                    // keys 0 to the row count minus 1.
                    if (this.dictionary.ContainsKey((pickerSelection - 1).ToString())) //previousStoreAvailable
                    {
                        bool foundStore = false;

                        // Walks upward from the row above, and setting i to 0 lets the decrement
                        // end the loop after the first match. Example: rows 0 and 1 hold stores
                        // with IDs 5 and 9, and Select All is picked on row 2, so the ID becomes
                        // 9.
                        for (int i = pickerSelection - 1; i >= 0; i--)
                        {
                            if (this.dictionary[i.ToString()].hierarchyName != this.service.GetResourceValue(EnumResourceLabels.SELECTALL.ToString()))
                            {
                                foundStore = true;
                                storeModel.hierarchyID = this.dictionary[i.ToString()].hierarchyID;
                                i = 0;
                            }
                        }

                        if (!foundStore)
                        {
                            // With no real choice above, the ID falls back to 0, the same ID
                            // LoadStores used for its first fetch.
                            storeModel.hierarchyID = 0;
                        }
                    }
                    else
                    {
                        storeModel.hierarchyID = 0; //Note for this specific case, the hierarchyID will always be 0 if no previous state of select all has been made
                    }
                }
                // Row state changes only when the narrowed fetch passes validation and reports
                // IsValid.
                if (this.UpdateStores(storeModel))
                {
                    var position = this.pickerSelection.ToString();
                    if (this.dictionary.ContainsKey(position))
                    {
                        // Later rows are reset by renaming the object each holds to the Select All
                        // label, leaving its hierarchyID unchanged. OnItemClick then treats them
                        // as Select All by that name. The loop relies on the keys running from 0
                        // upward without gaps.
                        this.dictionary[position] = this.mPickerAdapter.SelectedItem;
                        for (int i = this.pickerSelection + 1; i < this.dictionary.Count; i++)
                        {
                            dictionary[i.ToString()].hierarchyName = this.service.GetResourceValue(EnumResourceLabels.SELECTALL.ToString());
                        }
                    }
                    else
                    {
                        this.dictionary.Add(position, this.mPickerAdapter.SelectedItem);
                    }
                    // Redraws the rows so they show the new choices.
                    this.mAdapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                this.alertService.ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Updates the stores.
        /// </summary>
        /// <returns><c>true</c>, if stores was updated, <c>false</c> otherwise.</returns>
        /// <param name="storeModel">Store model.</param>
        private bool UpdateStores(StoreModel storeModel)
        {
            // SelectedStore is set before the fetch, so it changes even when validation fails and
            // false is returned. SubmitSelectedStore reads this value.
            this.SelectedStore = storeModel;

            // Fetches the stores beneath the chosen hierarchyID. The result replaces
            // filteredStoreDetails whether or not it passes validation.
            this.filteredStoreDetails = this.service.GetHierarchyStores(AppSession.User, storeModel.hierarchyID);
            if (!this.service.ValidateObject(this.filteredStoreDetails, this))
                return false;

            foreach (var level in this.storeLevels)
            {
                List<StoreModel> filteredModels = new List<StoreModel>();

                // Only levels numerically greater than the chosen store's levelID are rebuilt, and
                // the others keep their lists. For example, choosing a level-2 store rebuilds
                // levels 3 and up.
                if (this.SelectedStore.levelID < level)
                {
                    // If the response has no store at a deeper level, filteredModels[0] throws,
                    // and the caller's catch shows the message.
                    filteredModels = this.filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();

                    var selectAllModel = new StoreModel()
                    {
                        hierarchyID = 0,
                        hierarchyName = this.service.GetResourceValue(EnumResourceLabels.SELECTALL.ToString()),
                        labelText = filteredModels[0].labelText,
                        levelID = filteredModels[0].levelID
                    };

                    filteredModels.Insert(0, selectAllModel);

                    this.filteredDictionary[level.ToString()] = filteredModels;
                }
            }

            return this.filteredStoreDetails.IsValid;
        }

        /// <summary>
        /// Enters the UR.
        /// </summary>
        private void EnterURLCommand()
        {
            // The serial key is cleared before the server address screen opens.
            App.SerialKey = string.Empty;
            this.StartActivity(new Intent(global::Android.App.Application.Context, typeof(FussionhuburlActivity)));
        }

        /// <summary>
        /// The first press only shows a toast and sets the flag. A second press within 2000 ms
        /// exits.
        /// </summary>
        public override void OnBackPressed()
        {
            if (doubleBackToExitPressedOnce)
            {
                base.OnBackPressed();
                this.Finish();
                return;
            }
            this.doubleBackToExitPressedOnce = true;
            global::Android.Widget.Toast.MakeText(this, "Press to exit", global::Android.Widget.ToastLength.Short).Show();

            // The handler is created on the calling thread's looper and clears the flag after 2000
            // ms.
            new Handler().PostDelayed(() => { doubleBackToExitPressedOnce = false; }, 2000);
        }

        /// <summary>
        /// Submits the selected store.
        /// </summary>
        private void SubmitSelectedStore()
        {
            try
            {
                // Runs the reachability check again. Starting the network screen does not stop the
                // submission below.
                this.checkNetWork();

                // Only a selection with levelOrderID 6 can be submitted. Any other level, or no
                // selection at all, shows the level validation alert.
                if ((this.SelectedStore != null) && (this.SelectedStore.levelOrderID == 6))
                {
                    StoreDetails storeDetails = this.service.UpdatePreferableStore(AppSession.User, this.SelectedStore.hierarchyID);
                    if (!this.service.ValidateObject(storeDetails, this))
                        return;
                    // The session store ID changes only after the update result passes validation.
                    AppSession.User.StoreId = this.SelectedStore.hierarchyID;
                    this.service.NavigateToLandingPage(global::Android.App.Application.Context, this, string.Empty);
                }
                else
                {
                    this.alertService.ShowAlert(this.service.GetResourceValue(EnumResourceLabels.STORELEVELVALIDATION.ToString()), this);
                }
            }
            catch (Exception ex)
            {
                this.alertService.ShowAlert(ex.Message, this);
            }
        }
    }
}
