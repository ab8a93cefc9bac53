/*
 * Lets the user choose a preferred store by walking down a store hierarchy, one row per level, and
 * saves the chosen store to the server, the session and shared preferences. LoadStores builds the
 * rows from the user's current store path and, for each level, the list of choices. Tapping a row
 * opens a picker filled from those choices, and Done in the picker loads the stores below the
 * picked node through UpdateStores, narrowing deeper levels and resetting their rows to the hint
 * text. Update accepts only a store whose levelOrderID is 6.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;
using System.Linq;
using System.Collections.Generic;
using static ALNERA.Android.Common.StoreSelectionAdapter;
using Android.Widget;
using Android.Views;
using Android.Support.V7.Widget;
using ALNERA.Android.Common;
using static Android.Support.V7.Widget.RecyclerView;
using ALNERA.Services;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "PreferenceLocationActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PreferenceLocationActivity : ALNERACompatActivity
    {
        /// <summary>
        /// Hierarchy ID used to load the whole tree, given to hint entries, and used as the
        /// fallback node when no higher row holds a real pick.
        /// </summary>
        const int defaultHierarchyID = 0;
        /// <summary>
        /// Node that Update saves; preset by LoadStores from the user's current path and replaced
        /// on every UpdateStores call, even one whose fetch fails validation.
        /// </summary>
        private StoreModel SelectedStore { get; set; }
        IAlertService alertService;
        IUIService service;
        /// <summary>
        /// Stores below the last loaded node; OnItemClick searches it to find a row's current pick.
        /// </summary>
        StoreDetails filteredStoreDetails;
        /// <summary>
        /// Distinct levelIDs of the whole tree in first-seen order; row position i stands for level
        /// storeLevels[i].
        /// </summary>
        List<int> storeLevels;
        /// <summary>
        /// Row contents keyed by row position as a string ("0", "1", ...); a row whose
        /// hierarchyName equals the SelectHint text counts as not yet chosen.
        /// </summary>
        Dictionary<string, StoreModel> dictionary;
        /// <summary>
        /// Picker choices keyed by levelID as a string; UpdateStores replaces the lists of levels
        /// below a new pick.
        /// </summary>
        Dictionary<string, List<StoreModel>> filteredDictionary;
        RecyclerView mRecyclerView;
        RecyclerView mPickerRecyclerView;
        LayoutManager mLayoutManager;
        StoreSelectionAdapter mAdapter;
        PickerModelAdapterStore mPickerAdapter;

        /// <summary>
        /// Row index whose picker is open; pickerDoneButtonPressed writes the pick back to this
        /// row.
        /// </summary>
        int pickerSelection;
        int hierarchySelection;
        LinearLayout pickerContainerView;
        Button pickerDone;
        Button pickerCancel;
        Button back;
        Button update;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen | global::Android.Views.WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            var mainView = FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.ContentLayout);
            LayoutInflater.Inflate(Resource.Layout.PreferenceInitialLayout, mainView);
			alertService = new AlertService();
			service = new UIService();
			filteredStoreDetails = new StoreDetails();
			dictionary = new Dictionary<string, StoreModel>();
            filteredDictionary = new Dictionary<string, List<StoreModel>>();
            try
            {
                mRecyclerView = FindViewById<RecyclerView>(Resource.Id.preferenceInitialRecyclerView);
                mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.pickerPrefRecyclerView);
                pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerPrefContainer);
                pickerDone = FindViewById<Button>(Resource.Id.pickerPrefDone);
                pickerCancel = FindViewById<Button>(Resource.Id.pickerPrefCancel);
                back = FindViewById<Button>(Resource.Id.locationBack);
                update = FindViewById<Button>(Resource.Id.locationUpdate);
                back.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.ActivityButtonBack.ToString());
                update.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.ActivityButtonUpdate.ToString());
                mLayoutManager = new LinearLayoutManager(this);
                // LoadStores fills dictionary, filteredDictionary and storeLevels and attaches
                // mAdapter; its own catch shows an alert, so setup continues below even if loading
                // fails.
                LoadStores();

                mRecyclerView.SetLayoutManager(mLayoutManager);
                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));

                pickerCancel.Click += delegate
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                // Done hides the picker first, then applies the highlighted choice.
                pickerDone.Click += delegate {
                    pickerContainerView.Visibility = ViewStates.Gone;
                    pickerDoneButtonPressed();

                };
                pickerCancel.Click += delegate
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };
                back.Click += delegate
                {
                    Finish();
                };

                update.Click += delegate
                {
                    UpdateStore();
                };
                // Clearing the transformation shows the button labels as given instead of through
                // the button style's default text transformation.
                pickerCancel.TransformationMethod = null;
                pickerDone.TransformationMethod = null;
            }
            catch { }
        }

        /// <summary>
        /// Saves SelectedStore only when its levelOrderID is 6; any other pick, or none, shows the
        /// select-location alert.
        /// </summary>
        private void UpdateStore()
        {
            try
            {
				if (SelectedStore != null && SelectedStore.levelOrderID == 6)
				{
					// The server update comes first; if its result fails validation the method
					// returns with the session and stored preferences left unchanged.
					if (!service.ValidateObject(service.UpdatePreferableStore(AppSession.User, SelectedStore.hierarchyID), this))
						return;
					/// Update user storeid with preferred value
					AppSession.User.StoreId = SelectedStore.hierarchyID;
					// Store ID and level ID are written as strings, each through its own editor
					// and Commit.
					ISharedPreferences preferences = GetSharedPreferences("Ipsosprefs_file", FileCreationMode.Private);
					preferences.Edit().PutString("StoreId", AppSession.User.StoreId.ToString()).Commit();
					preferences.Edit().PutString("LevelId", SelectedStore.levelID.ToString()).Commit();

					/// Get preference names inside prefernce activity
					/// and update the new list
					PreferenceNames preferenceModel = service.GetPreferredNames(AppSession.User, AppSession.User.StoreId);
					// Preferred names in the session are replaced only when the fetched model is
					// valid; the activity finishes either way.
					if (preferenceModel.IsValid)
					{
						AppSession.PreferredNames = preferenceModel;
					}
					/// Sesssion update end here
					Finish();
				}
				else
				{
                    alertService.ShowAlert(service.GetResourceValue(ALNERAService.EnumResourceLabels.ApplicationPreferenceSelectLocationValidation.ToString()), this);
				}
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }

        }

        private void LoadStores()
        {
            try
            {
				// Three fetches: the whole tree from the root, the stores below the user's current
				// store, and the user's own path through the hierarchy, which supplies the row
				// contents.
				StoreDetails allStores = service.GetHierarchyStores(AppSession.User, defaultHierarchyID);
                StoreDetails filterStores = service.GetHierarchyStores(AppSession.User, AppSession.User.StoreId);
                StoreDetails userStoreInfo = service.GetHierarchyUserStore(AppSession.User, AppSession.User.StoreId);

                this.service.ValidateObject(allStores, this);
                this.service.ValidateObject(userStoreInfo, this);

                // The path entry with levelOrderID 6 becomes the initial SelectedStore, so Update
                // works without a new pick; if there is none, SelectedStore stays null.
                var selectedStore = userStoreInfo.Stores.Where(arg1 => arg1.levelOrderID == 6).FirstOrDefault();
                if (selectedStore != null)
                    SelectedStore = selectedStore;

                // Distinct keeps first-occurrence order, so levels follow the order of stores in
                // allStores and no key is added twice below.
                storeLevels = allStores.Stores.Select(row => row.levelID).Distinct().ToList();

                foreach (int level in storeLevels)
                {
                    var currentLevelStores = new List<StoreModel>();
                    currentLevelStores = allStores.Stores.Where(row => row.levelID == level).ToList();
                    filteredDictionary.Add(level.ToString(), currentLevelStores);
                }

                filteredStoreDetails = filterStores;

                var i = 0;
                // Each path entry fills the next row, and entries other than the one with
                // levelOrderID 6 have their name replaced by the hint text; a path of three
                // entries gives keys "0", "1" and "2".
                foreach (var item in userStoreInfo.Stores)
                {
                    var currentHierarchy = item;
                    if (item.levelOrderID != 6)
                    {
                        currentHierarchy.hierarchyName = service.GetResourceValue(ALNERAService.EnumResourceLabels.SelectHint.ToString());
                    }
                    dictionary.Add(i.ToString(), currentHierarchy);
                    i++;
                }

                // The adapter gets one row per level, so levels beyond the path's length start
                // with no dictionary entry.
                mAdapter = new StoreSelectionAdapter(storeLevels.Count, dictionary, allStores.Stores);
                mAdapter.ItemClick += OnItemClick;
                mRecyclerView.SetAdapter(mAdapter);
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }
        /// <summary>
        /// Opens the picker for the tapped row with the choices of level storeLevels[position]. The
        /// starting index is 0 unless the row holds a real pick: then its hierarchyID is looked up
        /// in filteredStoreDetails and the found store is located among the choices by name, where
        /// FindIndex gives -1 if no name matches.
        /// </summary>
        void OnItemClick(object sender, int position)
        {
            try
            {
                pickerContainerView.Visibility = ViewStates.Visible;
                var currentArraySource = filteredDictionary[storeLevels[position].ToString()];
                int itemIndex = 0;
                if (dictionary.ContainsKey(position.ToString()))
                {
                    var selectedModel = from item in filteredStoreDetails.Stores
                                        where item.hierarchyID == dictionary[position.ToString()].hierarchyID && dictionary[position.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.SelectHint.ToString())
                                        select item;

                    var selectedItemModel = selectedModel.FirstOrDefault();
                    if (selectedItemModel != null)
                    {
                        itemIndex = currentArraySource.FindIndex(a => a.hierarchyName == selectedItemModel.hierarchyName);
                    }
                }
                pickerSelection = position;

                // A new picker adapter is built on each tap with the computed index as its
                // selection, and the list is scrolled to it.
                mPickerAdapter = new PickerModelAdapterStore(currentArraySource, itemIndex);
                mPickerAdapter.ItemClick += OnPickerItemClick;
                mPickerRecyclerView.SetAdapter(mPickerAdapter);
                hierarchySelection = position;
                mPickerRecyclerView.GetLayoutManager().ScrollToPosition(itemIndex);
            }
            catch { }
        }
        /// <summary>
        /// Only moves the highlight; nothing is applied until Done reads
        /// mPickerAdapter.SelectedItem.
        /// </summary>
        void OnPickerItemClick(object sender, int position)
        {
            mPickerAdapter.LastSelectedIndex = position;
            mPickerAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Applies the picker's selected item to the open row. Picking the hint entry means no
        /// choice at this level, so the node to load becomes the nearest higher row with a real
        /// pick, or the root when there is none or the open row is row 0.
        /// </summary>
        void pickerDoneButtonPressed()
        {
            try
            {
                var updateModel = mPickerAdapter.SelectedItem;
                if (mPickerAdapter.SelectedItem.hierarchyName == service.GetResourceValue(ALNERAService.EnumResourceLabels.SelectHint.ToString()))
                {
                    if (dictionary.ContainsKey(Convert.ToString(pickerSelection - 1)))
                    {
                        var prevSelctionIndex = pickerSelection - 1;
                        bool isToUpdateHierarchyID = false;
                        // Walks upward from the row above; setting the index to 0 lets the loop's
                        // decrement end it after the first real pick. Example: with row 0 a store
                        // and row 1 the hint, picking the hint in row 2 checks row 1, then row 0,
                        // and takes row 0's hierarchyID.
                        for (; prevSelctionIndex >= 0; prevSelctionIndex--)
                        {
                            if (dictionary[prevSelctionIndex.ToString()].hierarchyName != service.GetResourceValue(ALNERAService.EnumResourceLabels.SelectHint.ToString()))
                            {
                                isToUpdateHierarchyID = true;
                                updateModel.hierarchyID = dictionary[prevSelctionIndex.ToString()].hierarchyID;
                                prevSelctionIndex = 0;
                            }
                        }
                        if (isToUpdateHierarchyID == false)
                        {
                            updateModel.hierarchyID = defaultHierarchyID;
                        }
                    }
                    else
                    {
                        updateModel.hierarchyID = defaultHierarchyID;
                    }
                }
                // The row is updated only after a successful load; every later row key up to
                // dictionary.Count is then reset to the hint text, which relies on keys running
                // without gaps from "0".
                if (UpdateStores(updateModel))
                {
                    string dictionaryKey = pickerSelection.ToString();
                    if (dictionary.ContainsKey(dictionaryKey))
                    {
                        dictionary[dictionaryKey] = mPickerAdapter.SelectedItem;


                        for (int i = pickerSelection + 1; i < dictionary.Count; i++)
                        {

                            dictionary[i.ToString()].hierarchyName = service.GetResourceValue(ALNERAService.EnumResourceLabels.SelectHint.ToString());

                        }
                    }
                    else
                    {
                        // Rows beyond the user's original path get their first entry here.
                        dictionary.Add(dictionaryKey, mPickerAdapter.SelectedItem);
                    }

                    mAdapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                alertService.ShowAlert(ex.Message, this);
            }
        }

		/// <summary>
		/// Loads the stores below storeModel and rebuilds the choices of each deeper level, meaning
		/// a levelID greater than the picked one; levels at or above it keep their lists. Each
		/// rebuilt list starts with a hint entry whose hierarchyID is the root ID and whose
		/// labelText and levelID come from the first store. If a deeper level has no stores under
		/// the node, reading currentLevelStores[0] throws and the exception reaches the alert in
		/// pickerDoneButtonPressed.
		/// </summary>
		private bool UpdateStores(StoreModel storeModel)
		{
			SelectedStore = storeModel;
			filteredStoreDetails = service.GetHierarchyStores(AppSession.User, storeModel.hierarchyID);
			if (!this.service.ValidateObject(filteredStoreDetails, this))
				return false;

			foreach (var level in storeLevels)
			{
				var currentLevelStores = new List<StoreModel>();
				if (SelectedStore.levelID < level)
				{
					currentLevelStores = filteredStoreDetails.Stores.Where(row => row.levelID == level).ToList();
					currentLevelStores.Insert(0,
						new StoreModel()
						{
							hierarchyID = defaultHierarchyID,
							hierarchyName = service.GetResourceValue(ALNERAService.EnumResourceLabels.SelectHint.ToString()),
							labelText = currentLevelStores[0].labelText,
							levelID = currentLevelStores[0].levelID
						});
					filteredDictionary[level.ToString()] = currentLevelStores;
				}
			}

			return filteredStoreDetails.IsValid;
		}
	}
}
