/*
 * Lets the user pick one outlook-for-today option from a list in a picker panel and saves that
 * choice. OnCreate fetches the options, preselects the one with IsDefault == 1 in both the adapter
 * and the summary label, and wires the buttons. Tapping the top row opens the picker, OnItemClick
 * records selectedType, and Done copies its Value into the label. Update sends selectedType.Name
 * to the service and, on success, reloads the preferred names into AppSession before closing. If
 * no item was tapped, Update does nothing.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using ALNERA.Android.Common;
using System.Linq;
using ALNERA.Services;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text.Method;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "PreferenceOutlookActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PreferenceOutlookActivity : ALNERACompatActivity
    {
        RecyclerView mPickerRecyclerView;
        LinearLayout pickerContainerView;
        LinearLayout topLayout;
        Button pickerDone;
        Button pickerCancel;
        Button back;
        Button update;
        TextView topTv;
        TextView bottomTv;
        IUIService service;
        PreferenceOutlookAdapter mAdapter;
        RecyclerView.LayoutManager mLayoutManager;
        /// <summary>
        /// Null until an item is tapped; Done and Update both check it.
        /// </summary>
        OutlookForTodayPreferenceModel selectedType;
        /// <summary>
        /// Index of the default option, or -1 when none has IsDefault == 1. It is used both for the
        /// adapter's initial highlight and for the scroll position when the picker opens.
        /// </summary>
        int SelectedPosition;
        public List<OutlookForTodayPreferenceModel> outlookPreferences = new List<OutlookForTodayPreferenceModel>();
        /// <summary>
        /// Replaced by GetOutlookFortodayPreference.
        /// </summary>
        OutlookForTodayDetails oft = new OutlookForTodayDetails();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);

            var rootView = (FrameLayout)FindViewById(global::Android.Resource.Id.Content);
            LayoutInflater.Inflate(Resource.Layout.preferenceoutlook, rootView);
            service = new UIService();
            try
            {
                mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.pickerRecyclerView);
                pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
                topLayout = FindViewById<LinearLayout>(Resource.Id.topLayout);
                pickerDone = FindViewById<Button>(Resource.Id.pickerDone);
                pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel);
                back = FindViewById<Button>(Resource.Id.backOutlook);
                update = FindViewById<Button>(Resource.Id.updateOutlook);
                topTv = FindViewById<TextView>(Resource.Id.topTv);
                bottomTv = FindViewById<TextView>(Resource.Id.bottomTv);
                back.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.Back.ToString());
                update.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.UpdateText.ToString());
                topTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.OutlookForToday.ToString());
                // Starts as the "Select" label and is overwritten below by the default option's
                // value when there is one.
                bottomTv.Text = service.GetResourceValue(ALNERAService.EnumResourceLabels.Select.ToString());
                // A failure while loading the options is swallowed here, so the button handlers
                // below are still attached.
                try
                {
                    if (GetOutlookFortodayPreference())
                    {
                        outlookPreferences = oft.Preferences;
                        mLayoutManager = new LinearLayoutManager(this);
                        // Example: options whose IsDefault values are 0, 1, 0 give
                        // SelectedPosition 1.
                        SelectedPosition = outlookPreferences.FindIndex(a => a.IsDefault == 1);
                        mAdapter = new PreferenceOutlookAdapter(outlookPreferences, SelectedPosition);
                        mAdapter.ItemClickMenu += OnItemClick;
                        mPickerRecyclerView.SetAdapter(mAdapter);
                        mPickerRecyclerView.SetLayoutManager(mLayoutManager);
                        mPickerRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
                    }
                    // If the load was invalid, outlookPreferences is still the empty initial list,
                    // no default is found, and the label keeps "Select".
                    var defaultItem = outlookPreferences.Where(arg => arg.IsDefault == 1).FirstOrDefault();
                    if (defaultItem != null)
                    {
                        bottomTv.Text = defaultItem.Value;
                    }
                }
                catch
                {
                }

                topLayout.Click += (sender, e) =>
                {
                    pickerContainerView.Visibility = ViewStates.Visible;
                    mPickerRecyclerView.GetLayoutManager().ScrollToPosition(SelectedPosition);
                };

                pickerCancel.Click += (sender, e) =>
                {
                    // Cancel only hides the panel; a tapped selectedType is kept, so Update still
                    // saves it.
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                pickerDone.Click += (sender, e) =>
                {
                    // Done with nothing tapped leaves the label unchanged.
                    if (selectedType != null)
                    {
                        bottomTv.Text = selectedType.Value;
                    }
                    pickerContainerView.Visibility = ViewStates.Gone;
                };

                back.Click += (sender, e) =>
                {
                    Finish();
                };

                update.Click += (sender, e) =>
                {
                    updateOutlookPref();
                };

                // Removing the transformation method lets the button text display as set, instead
                // of being transformed by the button's default style.
                pickerCancel.TransformationMethod = null;
                pickerDone.TransformationMethod = null;
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// Value is what the user sees and Name is what is saved. If the save fails validation, the
        /// method returns and the screen stays open.
        /// </summary>
        private void updateOutlookPref()
        {
            try
            {
                if (selectedType != null)
                {
                    bottomTv.Text = selectedType.Value;
                    if (!SaveOFTPreference(selectedType.Name))
                        return;
                    LoadPreferredNameInSession();
                    Finish();
                }
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        private void LoadPreferredNameInSession()
        {
            // Uses the user's StoreId, which the launch flow sets from the filter data. When the
            // response is invalid, the previous preferred names remain in the session.
            PreferenceNames preferenceNames = service.GetPreferredNames(AppSession.User, AppSession.User.StoreId);
            if (preferenceNames.IsValid)
            {
                AppSession.PreferredNames = preferenceNames;
            }
        }

        private bool SaveOFTPreference(string SelectedName)
        {
            User user = AppSession.User;
            user = service.SaveOutlookForTodayPreference(user, SelectedName);
            // Success here is the ValidateObject result on the returned user.
            return service.ValidateObject(user, this);
        }

        /// <summary>
        /// Sets the adapter's highlighted index and rebinds every row so the highlight moves to the
        /// tapped item.
        /// </summary>
        private void OnItemClick(object sender, int position)
        {
            selectedType = mAdapter.outlookItems[position];
            mAdapter.LastSelectedIndex = position;
            mAdapter.NotifyDataSetChanged();
        }

        bool GetOutlookFortodayPreference()
        {
            oft = new OutlookForTodayDetails();
            // The fresh instance created above is immediately replaced; only the service result's
            // IsValid is returned.
            oft = service.GetOutlookForTodayPreference(AppSession.User);
            service.ValidateObject(oft, this);
            return oft.IsValid;
        }
    }
}
