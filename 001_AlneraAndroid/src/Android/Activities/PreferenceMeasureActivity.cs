/*
 * Lets the user choose how many measures to feature and in what order. GetMeasureDetails turns the
 * measures from the service into MenuModel items in tableItems. A picker lists the counts 1 to N,
 * and SelectDropDown shows the first chosen number of items in a list the user reorders by
 * dragging. Update saves the count first, then the measure IDs in their shown order, and closes
 * the screen only when both succeed.
 */
using System.Linq;
using Android.App;
using static ALNERA.Android.Common.PreferenceMeasureAdapter;
using System;
using Android.OS;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using ALNERA.Android.Common;
using Android.Widget;
using Android.Views;
using ALNERA.Services;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "PreferenceMeasureActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PreferenceMeasureActivity : ALNERACompatActivity
    {
        IUIService service;
        LinearLayout pickerContainerView;
        LinearLayout topLayout, topcontinerlayout;
        Button pickerDone;
        Button pickerCancel;
        Button back, update;
        /// <summary>
        /// Adapter over the first count items that the user drags to reorder; null until
        /// SelectDropDown runs with a positive count.
        /// </summary>
        PreferenceMenuMeasureAdapter measureAdapter;
        TextView topTv;
        TextView bottomTv;
        RecyclerView mRecyclerView;
        RecyclerView mPickerRecyclerView;
        /// <summary>
        /// Picker adapter over the counts 1 to N.
        /// </summary>
        PreferenceMeasureAdapter mAdapter;
        MenuDetails menuDetails;
        MenuModel _MenuModelToMove;
        /// <summary>
        /// Adapter positions of the dragged row and of the row under the pointer; -1 means none.
        /// </summary>
        int _currentContactPosition = -1;
        int _newContactPosition = -1;
        /// <summary>
        /// Zero-based picker index, so the chosen count is this value plus one.
        /// </summary>
        int pickerSelectionInex;
        int tableSelectionIndex;
        /// <summary>
        /// All measures in service order; dragging never reorders it, since each list shown is
        /// built from a copied range of it.
        /// </summary>
        public List<MenuModel> tableItems = new List<MenuModel>();
        MeasuresDetails measuresDetails = new MeasuresDetails();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen | global::Android.Views.WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            var mainView = FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.ContentLayout);
            LayoutInflater.Inflate(Resource.Layout.MeasureOrderLayout, mainView);
            service = new UIService();
            try
            {
                mRecyclerView = FindViewById<RecyclerView>(Resource.Id.measureOrderRecycler);
                mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.movableRecyclerView);
                pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerMeasureContainer);
                topcontinerlayout = FindViewById<LinearLayout>(Resource.Id.topcontainerlayout);
                topLayout = FindViewById<LinearLayout>(Resource.Id.measureorderTopLayout);
                pickerDone = FindViewById<Button>(Resource.Id.pickerDone_measureorder);
                pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel_measureorder);
                back = FindViewById<Button>(Resource.Id.measureOrderBack);
                update = FindViewById<Button>(Resource.Id.measureOrderUpdate);
                topTv = FindViewById<TextView>(Resource.Id.measureorderTop);
                bottomTv = FindViewById<TextView>(Resource.Id.measureorderBottom);
                back.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.ActivityButtonBack.ToString());
                update.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.ActivityButtonUpdate.ToString());
                topTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.MeasuresLayoutTopLabel.ToString());
                // If loading fails validation, tableItems stays empty and the picker has no
                // counts.
                if (GetMeasureDetails())
                {
                    tableItems = menuDetails.Menus;
                }
                List<int> pickerSource = new List<int>();
                pickerSelectionInex = 0;
                int selectedMeasureIndex = AppSession.User.PreferredSelectedMeasure;
                // A saved count from 1 to the number of measures is restored: SelectDropDown shows
                // that many items and moves pickerSelectionInex to count - 1. Zero or out-of-range
                // values show no list and leave the picker at index 0.
                if (AppSession.User.PreferredSelectedMeasure > 0 && AppSession.User.PreferredSelectedMeasure <=tableItems.Count)
                {
                    bottomTv.Text = string.Format("{0} : {1}", service.GetResourceValue(ALNERAService.EnumResourceLabels.MeasuresLayoutBottomLabel.ToString()), service.GetResourceValue(AppSession.User.PreferredSelectedMeasure.ToString()));
                    SelectDropDown(AppSession.User.PreferredSelectedMeasure);
                }
                // Picker values start at 1, so with 5 measures the source is [1, 2, 3, 4, 5] and
                // index 2 means a count of 3.
                for (int i = 1; i <= tableItems.Count; i++)
                {
                    pickerSource.Add(i);
                }
                mAdapter = new PreferenceMeasureAdapter(pickerSource, pickerSelectionInex);


                mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                mAdapter.ItemClickMenu += OnPickerItemClick;
                mPickerRecyclerView.SetAdapter(mAdapter);
                RefreshPickerAdapter();

                mRecyclerView.Drag += OnDragInsideRecyclerView;

                // Tapping the header re-highlights the current count before showing the picker.
                topLayout.Click += delegate
                {
                    RefreshPickerAdapter();
                    pickerContainerView.Visibility = ViewStates.Visible;
                    mPickerRecyclerView.GetLayoutManager().ScrollToPosition(pickerSelectionInex);
                };

                pickerCancel.Click += delegate
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                };
                pickerDone.Click += delegate
                {
                    // The label shows the index plus one, and the count passed to SelectDropDown
                    // comes from measureNumbers at that index; rebuilding the list starts again
                    // from tableItems order, so earlier drags are dropped.
                    pickerSelectionInex = mAdapter.LastSelectedIndex;
                    bottomTv.Text = string.Format("{0} : {1}", service.GetResourceValue(ALNERAService.EnumResourceLabels.MeasuresLayoutBottomLabel.ToString()), pickerSelectionInex + 1);
					pickerContainerView.Visibility = ViewStates.Gone;
					SelectDropDown(mAdapter.measureNumbers[pickerSelectionInex]);

				
				};

				back.Click += delegate
				{
					Finish();
				};

				update.Click += delegate
				{
					UpdateMeasureOrder();
				};
				pickerCancel.TransformationMethod = null;
				pickerDone.TransformationMethod = null;
			}
			catch (Exception ex)
			{
				new AlertService().ShowAlert(ex.Message, this);
			}
        }

        /// <summary>
        /// GetRange copies the first length items into a new list; a length above tableItems.Count
        /// throws ArgumentException, which the catch in SelectDropDown absorbs.
        /// </summary>
        private PreferenceMenuMeasureAdapter getSourceFromLength(int length)
        {

            List<MenuModel> finalsource = tableItems.GetRange(0, length);
            return new PreferenceMenuMeasureAdapter(finalsource);
        }
        /// <summary>
        /// Highlights the current count in the picker and scrolls it into view.
        /// </summary>
        void RefreshPickerAdapter()
        {
            mAdapter.LastSelectedIndex = pickerSelectionInex;
            mAdapter.NotifyDataSetChanged();
            mAdapter.NotifyItemMoved(0, pickerSelectionInex);
            mPickerRecyclerView.SmoothScrollToPosition(pickerSelectionInex);
        }
        /// <summary>
        /// Reorders measureAdapter's items live while a row is dragged over mRecyclerView. The
        /// dragged row's View is expected in the event's LocalState, and its current adapter
        /// position picks the model to move.
        /// </summary>
        private void OnDragInsideRecyclerView(object sender, View.DragEventArgs e)
        {
            try
            {
                DragEvent dragEvent = e.Event;
                View draggableItem = (View)dragEvent.LocalState;
                RecyclerView recyclerView = (RecyclerView)sender;
                _currentContactPosition = recyclerView.GetChildAdapterPosition(draggableItem);
                if (_currentContactPosition != -1)
                {
                    _MenuModelToMove = measureAdapter.allMenuModels[_currentContactPosition];
                }

                switch (dragEvent.Action)
                {
                    case DragAction.Location:
                        View target = recyclerView.FindChildViewUnder(dragEvent.GetX(), dragEvent.GetY());
                        _newContactPosition = recyclerView.GetChildAdapterPosition(target);
                        // Near either edge the list scrolls by one row so the drag can reach
                        // hidden rows.
                        if (_newContactPosition != -1)
                        {
                            LinearLayoutManager mLayoutManager = (LinearLayoutManager)mRecyclerView.GetLayoutManager();
                            int firstVisible = mLayoutManager.FindFirstCompletelyVisibleItemPosition();
                            int lastVisible = mLayoutManager.FindLastVisibleItemPosition();
                            if (_newContactPosition >= lastVisible)
                            {
                                mLayoutManager.ScrollToPositionWithOffset(firstVisible + 1, 0);
                            }
                            else if (_newContactPosition <= firstVisible)
                            {
                                mLayoutManager.ScrollToPositionWithOffset(firstVisible - 1, 0);
                            }
                            // Remove then Insert moves the model: dragging A from position 0 over
                            // row 2 turns [A, B, C] into [B, C] and then [B, C, A].
                            measureAdapter.allMenuModels.Remove(_MenuModelToMove);
                            measureAdapter.allMenuModels.Insert(_newContactPosition, _MenuModelToMove);
                            measureAdapter.NotifyItemMoved(_currentContactPosition, _newContactPosition);
                        }
                        e.Handled = true;
                        break;
                    case DragAction.Ended:
                        draggableItem.Visibility = ViewStates.Visible;
                        // The dragged row is shown again and the list scrolls to where it was
                        // dropped, or to the top if it never passed over a row.
                        if (_newContactPosition != -1)
                        {
                            mRecyclerView.ScrollToPosition(_newContactPosition);
                            _newContactPosition = -1;
                        }
                        else
                        {
                            mRecyclerView.ScrollToPosition(0);
                        }

                        e.Handled = true;
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// If no count has been chosen, measureAdapter is null and GetSortDetails throws; the
        /// message is shown and the screen stays open.
        /// </summary>
        void UpdateMeasureOrder()
        {
            try
            {
                string measureIds = GetSortDetails();
                if (SaveMeasureDetails(measureIds))
                {
                    Finish();
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        bool PreferenceSelectedMeasures(string sMeasureIds)
        {
            try
            {
                // The count is the number of comma-separated IDs, so "7,3,9" gives 3.
                var noOfMeasures = sMeasureIds.Split(',').Length;
                // A new User carrying only the name, serial key and token is sent instead of the
                // session user.
                User user = new User()
                {
                    UserName = AppSession.User.UserName,
                    SerialKey = AppSession.User.SerialKey,
                    Token = AppSession.User.Token
                };
                PreferenceMeasure savedPrefMeasureDetails = service.AddPreferredSelectedMeasure(user, noOfMeasures);
                // The session count changes only when the result validates; IsValid decides the
                // return value.
                if (this.service.ValidateObject(savedPrefMeasureDetails, this))
                    AppSession.User.PreferredSelectedMeasure = savedPrefMeasureDetails.PreferencesValue;
                return savedPrefMeasureDetails.IsValid;
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
                return false;
            }
        }

        void OnPickerItemClick(object sender, int position)
        {
            mAdapter.LastSelectedIndex = position;
            mAdapter.NotifyDataSetChanged();
        }
        void OnItemClick(object sender, int position)
        {
            tableSelectionIndex = position;
        }
        /// <summary>
        /// Shows the first count measures in a fresh adapter and layout manager and moves the
        /// picker index to count - 1. A count of zero or below, or an empty tableItems, changes
        /// nothing.
        /// </summary>
        void SelectDropDown(int count)
        {
            try
            {
                if (count > 0)
                {
                    string[] results = new string[tableItems.Count];
                    if (tableItems.Count > 0)
                    {
                        for (int i = 0; i < tableItems.Count; i++)
                        {
                            results[i] = (i + 1).ToString();
                        }
                        measureAdapter = getSourceFromLength(count);
                        measureAdapter.maximumLimit = count;
                        measureAdapter.NotifyDataSetChanged();
                        mRecyclerView.SetAdapter(measureAdapter);
                        mRecyclerView.SetLayoutManager(
                                new LinearLayoutManager(this));
                        pickerSelectionInex = count - 1;
                    }
                }
            }
            catch { }
        }

        private bool SaveMeasureDetails(string sMeasureIds)
        {
            // The count is saved first; if that fails, the IDs are not sent.
            if (!PreferenceSelectedMeasures(sMeasureIds))
                return false;
            User user = AppSession.User;
            // The User returned by SaveMeasures replaces only the local variable, and its IsValid
            // is the result.
            user=service.SaveMeasures(user, sMeasureIds);
            this.service.ValidateObject(user, this);
            return user.IsValid;
        }

        /// <summary>
        /// Joins the MenuIDs in shown order; IDs 7, 3 and 9 build "7,3,9," and Trim removes the
        /// trailing comma.
        /// </summary>
        string GetSortDetails()
        {
            string menuOrder = string.Empty;
            for (int i = 0; i < measureAdapter.allMenuModels.Count; i++)
            {
                menuOrder = menuOrder + measureAdapter.allMenuModels[i].MenuID + ",";
            }
            menuOrder = menuOrder.Trim(',');
            return menuOrder;
        }
        /// <summary>
        /// Maps each measure to a MenuModel with MenuID from MeasureId, MenuValue from MeasureText
        /// and IsEnabled false; menuDetails.Menus is set only when the fetch validates.
        /// </summary>
        private bool GetMeasureDetails()
        {
            menuDetails = new MenuDetails();
            measuresDetails = this.service.GetMeasures(AppSession.User);
            if (this.service.ValidateObject(measuresDetails, this))
            {
                var menuModelList = new List<MenuModel>();
                foreach (var item in measuresDetails.Measures)
                {
					menuModelList.Add(new MenuModel()
					{
						MenuID = item.MeasureId,
						IsEnabled = false,
						MenuValue = item.MeasureText

					});
                }
                menuDetails.Menus = menuModelList;
            }
            return measuresDetails.IsValid;
        }
    }
}
