/*
 * Shows the user's menus in a RecyclerView, lets the user reorder them by dragging, and saves the
 * new order together with each menu's enabled flag. OnCreate loads the menus once through the UI
 * service and builds PreferenceMenuAdapter from that list. OnDragInsideRecyclerView then reorders
 * the adapter's allMenuModels in place, so that list is the state shared by the drag path and the
 * save path. The update button turns the list into a string with GetSortAndSelectedDetails and
 * saves it through SaveMenuDetails. On success it reloads the enabled menus into
 * App.AppMenuDetails and closes the screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using ALNERA.Android.Common;
using ALNERA.Services;
using System.Linq;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "PreferenceMenuActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PreferenceMenuActivity : ALNERACompatActivity
    {
        RecyclerView mRecyclerView;
        PreferenceMenuAdapter mAdapter;
        Button back;
        Button update;
        /// <summary>
        /// Replaced by GetMenuDetails; the initial instance means the field is never null before
        /// the load.
        /// </summary>
        MenuDetails menuDetails = new MenuDetails();
        /// <summary>
        /// Starts empty, so if the menu load is invalid the adapter is still built, from an empty
        /// list.
        /// </summary>
        List<MenuModel> tableItems = new List<MenuModel>();
        IUIService service;
        /// <summary>
        /// Drag state, where -1 means "no adapter position". _currentContactPosition is recomputed
        /// on every drag event; _newContactPosition is set on Drop and reset to -1 once a drag that
        /// had a valid drop ends.
        /// </summary>
        MenuModel _MenuModelToMove;
        int _currentContactPosition = -1;
        int _newContactPosition = -1;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);

            // Inflating with the content frame as root adds this layout to it instead of replacing
            // what is already there, as SetContentView would.
            var rootView = (FrameLayout)FindViewById(global::Android.Resource.Id.Content);
            LayoutInflater.Inflate(Resource.Layout.preferencemenu, rootView);
            service = new UIService();
            if (GetMenuDetails())
            {
                tableItems = menuDetails.Menus;
            }
            try
            {
                mRecyclerView = FindViewById<RecyclerView>(Resource.Id.reOrderMenuListView);
                back = FindViewById<Button>(Resource.Id.backReorder);
                update = FindViewById<Button>(Resource.Id.updateReorder);
                back.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.Back.ToString());
                update.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.UpdateText.ToString());
                mRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                mAdapter = new PreferenceMenuAdapter(tableItems);
                // Nothing in this activity starts a drag; the handler reads the dragged row view
                // from each event's LocalState.
                mRecyclerView.Drag += OnDragInsideRecyclerView;
                mAdapter.ItemClickMenu += OnItemClick;
                mRecyclerView.SetAdapter(mAdapter);

                back.Click += (sender, e) =>
                {
                    Finish();
                };

                update.Click += (sender, e) =>
                {
                    upadeMenuOrder();
                };
            }
            catch (Exception ex)
            {
                // A failure while finding views or reading labels is shown as an alert, and the
                // activity stays open.
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        private void OnItemClick(object sender, int position)
        {
        }

        /// <summary>
        /// Every drag event is delivered to the RecyclerView itself. The dragged model is captured
        /// on each event, and on Drop it is moved to the row under the pointer. Example: with
        /// [A,B,C,D], dragging B (index 1) onto the row at index 3 removes B to give [A,C,D], then
        /// inserts it at 3 to give [A,C,D,B], and the adapter is notified of the move 1→3.
        /// </summary>
        void OnDragInsideRecyclerView(object sender, View.DragEventArgs e)
        {
            try
            {
                DragEvent dragEvent = e.Event;
                View draggedView = (View)dragEvent.LocalState;

                var recyclerView = (RecyclerView)sender;
                // Returns -1 when the view is not an attached child, and then the previously
                // captured model is kept.
                _currentContactPosition = recyclerView.GetChildAdapterPosition(draggedView);
                if (_currentContactPosition != -1)
                {
                    _MenuModelToMove = mAdapter.allMenuModels[_currentContactPosition];
                }
                switch (dragEvent.Action)
                {
                    case DragAction.Drop:
                        var viewOver = recyclerView.FindChildViewUnder(dragEvent.GetX(), dragEvent.GetY());
                        _newContactPosition = recyclerView.GetChildAdapterPosition(viewOver);
                        if (_newContactPosition != -1)
                        {
                            var llm = (LinearLayoutManager)mRecyclerView.GetLayoutManager();
                            int firstVisible = llm.FindFirstCompletelyVisibleItemPosition();
                            int lastVisible = llm.FindLastVisibleItemPosition();
                            // Dropping on or below the last visible row scrolls the list down by
                            // one row, and dropping on or above the first fully visible row
                            // scrolls it up by one. Example: first fully visible 3, last visible
                            // 8, drop on 8: row 4 is placed at the top.
                            if (_newContactPosition >= lastVisible)
                            {
                                llm.ScrollToPositionWithOffset(firstVisible + 1, 0);
                            }
                            else if (_newContactPosition <= firstVisible)
                            {
                                llm.ScrollToPositionWithOffset(firstVisible - 1, 0);
                            }
                            // Removal is by reference, and the later items shift left, so
                            // inserting at the target index lands the item exactly on the row it
                            // was dropped on.
                            mAdapter.allMenuModels.Remove(_MenuModelToMove);
                            mAdapter.allMenuModels.Insert(_newContactPosition, _MenuModelToMove);
                            mAdapter.NotifyItemMoved(_currentContactPosition, _newContactPosition);
                        }
                        e.Handled = true;
                        break;
                    case DragAction.Ended:
                        // Makes the dragged row visible again, whatever the outcome of the drop.
                        draggedView.Visibility = ViewStates.Visible;
                        if (_newContactPosition != -1)
                        {
                            mRecyclerView.ScrollToPosition(_newContactPosition);
                            // Reset so that a later drag ending without a valid drop falls through
                            // to the scroll-to-top branch.
                            _newContactPosition = -1;
                        }
                        else
                        {
                            // default to the top
                            mRecyclerView.ScrollToPosition(0);
                        }
                        e.Handled = true;
                        break;
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// The reload and Finish happen only when the save succeeds; otherwise the screen stays
        /// open with the user's order intact.
        /// </summary>
        private void upadeMenuOrder()
        {
            try
            {
                var menuIds = GetSortAndSelectedDetails();
                var IsSaved = SaveMenuDetails(menuIds);
                if (IsSaved)
                {
                    MenuDetails menudetail = new MenuDetails();
                    // SaveMenuDetails has already cleared App.AppMenuDetails, so the menus are
                    // fetched again and only enabled ones are cached.
                    menudetail = service.GetMenus(AppSession.User);
                    if (service.ValidateObject(menudetail, this))
                    {
                        menudetail.Menus = menudetail.Menus.Where(arg => arg.IsEnabled).ToList();
                        App.AppMenuDetails = menudetail;
                    }
                    // Closes even when the reload fails validation, because the save itself has
                    // already succeeded.
                    Finish();
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }
        /// <summary>
        /// Builds "id:flag" pairs in the current list order. Example: menu 4 enabled and menu 7
        /// disabled give "4:1,7:0". An empty list gives an empty string.
        /// </summary>
        public string GetSortAndSelectedDetails()
        {
            string menuOrder = string.Empty;
            for (int i = 0; i < mAdapter.allMenuModels.Count; i++)
            {
                if (mAdapter.allMenuModels[i].IsEnabled)
                {
                    menuOrder = menuOrder + mAdapter.allMenuModels[i].MenuID.ToString() + ":1" + ",";
                }
                else
                {
                    menuOrder = menuOrder + mAdapter.allMenuModels[i].MenuID.ToString() + ":0" + ",";
                }
            }
            // Removes the comma left after the last pair.
            menuOrder = menuOrder.Trim(',');
            return menuOrder;
        }
        /// <summary>
        /// On a valid response the cached App.AppMenuDetails is cleared; the return value comes
        /// from the returned user's IsValid flag.
        /// </summary>
        private bool SaveMenuDetails(string sMenuIds)
        {
            User users = AppSession.User;
            users = service.SaveMenus(users, sMenuIds);
            if (service.ValidateObject(users, this))
            {
                App.AppMenuDetails = null;
            }
            return users.IsValid;
        }
        /// <summary>
        /// The result of ValidateObject is ignored here; only menuDetails.IsValid decides whether
        /// OnCreate uses the loaded list.
        /// </summary>
        private bool GetMenuDetails()
        {
            menuDetails = new MenuDetails();
            menuDetails = service.GetMenus(AppSession.User);
            service.ValidateObject(menuDetails, this);
            return menuDetails.IsValid;
        }
    }
}
