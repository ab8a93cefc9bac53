/*
 * Shows a store-filter screen whose layout is inflated into the base activity's content frame,
 * with two vertical lists and two overlay panels: a filter panel and a picker panel. The filter
 * button toggles the filter panel through PopupFilter, and each call first hides the picker panel.
 * The picker's Done and Cancel buttons only hide the picker panel. No adapters are set here, so
 * both lists stay empty unless another class fills them.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using static Android.Views.View;
using ALNERA.Services;
using Android.Widget;
using Android.Support.V7.Widget;
using ALNERA.Android.Common;
using Android.Support.V4.Content;
using Android.Support.V4.App;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "StoreFilterActivity")]
    public class StoreFilterActivity: ALNERACompatActivity
    {
        /// <summary>
        /// The two panels are shown in place: the picker panel is hidden whenever the filter panel
        /// is toggled, and each panel is hidden with ViewStates.Gone.
        /// </summary>
        LinearLayout pickerContainerView, filterContainerView;
        Button pickerDone, pickerCancel,filterButton;
        RecyclerView mRecyclerView,mPickerRecyclerView;
        private RecyclerView.LayoutManager mLayoutManager;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            // content_frame is looked up only after base.OnCreate has run, so the base activity's
            // layout must already contain this frame.
            FrameLayout contentFrame = (FrameLayout)FindViewById(Resource.Id.content_frame);
            LayoutInflater.Inflate(Resource.Layout.StoreFilter, contentFrame);
            mRecyclerView = FindViewById<RecyclerView>(Resource.Id.filterrecyclerView);
            mPickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.pickerrecyclerView);
            pickerContainerView = FindViewById<LinearLayout>(Resource.Id.pickerContainerView);
            filterContainerView = FindViewById<LinearLayout>(Resource.Id.filterContainerView);
            pickerDone = FindViewById<Button>(Resource.Id.pickerDone);
            pickerCancel = FindViewById<Button>(Resource.Id.pickerCancel);
            filterButton = FindViewById<Button>(Resource.Id.filter_btn);

            // The filter panel starts hidden, so the first press of the filter button shows it.
            filterContainerView.Visibility = ViewStates.Gone;
            mLayoutManager = new global::Android.Support.V7.Widget.LinearLayoutManager(this);
            mRecyclerView.SetLayoutManager(mLayoutManager);
            mPickerRecyclerView.SetLayoutManager(new global::Android.Support.V7.Widget.LinearLayoutManager(this));
            // Cancel and Done behave the same way: each only hides the picker panel, and nothing
            // that was picked is applied here.
            pickerCancel.Click += delegate { pickerContainerView.Visibility = ViewStates.Gone; };
            pickerDone.Click += delegate
            {
                try
                {
                    pickerContainerView.Visibility = ViewStates.Gone;
                }
                catch (Exception ex)
                {
                }
            };
            this.filterButton.Click += delegate
            {

                PopupFilter();

            };

        }
        /// <summary>
        /// Toggles the filter panel: Visible becomes Gone, and any other state (Gone or Invisible)
        /// becomes Visible. The picker panel is hidden in both cases.
        /// </summary>
        void PopupFilter()
        {
            pickerContainerView.Visibility = ViewStates.Gone;
            if (this.filterContainerView.Visibility == global::Android.Views.ViewStates.Visible)
            {
                this.filterContainerView.Visibility = global::Android.Views.ViewStates.Gone;
                return;
            }
            filterContainerView.Visibility = ViewStates.Visible;

        }

    }
}
