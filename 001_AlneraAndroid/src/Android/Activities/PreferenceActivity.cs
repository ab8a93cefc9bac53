/*
 * Shows a list of four localized preference labels and opens the matching settings screen when one
 * is tapped. OnCreate fills prfList from the UI service and hands it to a PreferenceAdapter shown
 * in a RecyclerView. OnItemClick highlights the tapped row, then compares its label with the
 * entries of prfList to choose the activity to start. OnResume clears that highlight when the user
 * comes back from the opened screen.
 */
using Android.App;
using Android.OS;
using Android.Content;
using static ALNERA.Android.Common.PreferenceAdapter;
using ALNERA.Android.Common;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using System;
using ALNERA.Services;

namespace ALNERA.Android.Activities
{
    [Activity(Label = "PreferenceActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]

    public class PreferenceActivity : ALNERACompatActivity
    {

        PreferenceAdapter preferenceAdapter;

        RecyclerView preferenceRecyclerView;

        /// <summary>
        /// The four labels in the order OnItemClick tests them: entry 0 opens
        /// PreferenceMeasureActivity, 1 PreferenceOutlookActivity, 2 PreferenceMenuActivity and 3
        /// PreferenceLocationActivity.
        /// </summary>
        List<string> prfList;
        IUIService service;
        int lastIndex;
        protected override void OnResume()
        {
            base.OnResume();
            // The adapter is null if OnCreate threw before creating it; otherwise setting
            // selectedIndex to -1 and redrawing removes the highlight left by the last tap.
            if (preferenceAdapter != null)
            {
                preferenceAdapter.selectedIndex = -1;
                preferenceAdapter.NotifyDataSetChanged();
            }
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen | global::Android.Views.WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            service = new UIService();
            lastIndex = -1;
            // ContentLayout is looked up after base.OnCreate, which must already have set a
            // content view holding it; PreferenceLayout is inflated into that frame.
            var mainView = FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.ContentLayout);
            LayoutInflater.Inflate(Resource.Layout.PreferenceLayout, mainView);
            try
            {
                preferenceRecyclerView = FindViewById<RecyclerView>(Resource.Id.preferenceRecyclerView);
                preferenceRecyclerView.SetLayoutManager(new LinearLayoutManager(this));

                prfList = new List<string>
                {
                    service.GetResourceValue(ALNERAService.EnumResourceLabels.PreferenceMeasure.ToString()),
                    service.GetResourceValue(ALNERAService.EnumResourceLabels.PreferenceOutlook.ToString()),
                    service.GetResourceValue(ALNERAService.EnumResourceLabels.PreferenceMenu.ToString()),
                    service.GetResourceValue(ALNERAService.EnumResourceLabels.CHANGETHEPREFERREDSTORE.ToString())
                };

                // The adapter receives the same list instance as prfList, and lastIndex (-1 here)
                // as its starting index.
                preferenceAdapter = new PreferenceAdapter(prfList, lastIndex);
                preferenceAdapter.ItemClick += OnItemClick;
                preferenceRecyclerView.SetAdapter(preferenceAdapter);
            }
            catch (Exception ex)
            {
                new AlertService().ShowAlert(ex.Message, this);
            }
        }

        /// <summary>
        /// The match is on label text, not position: the tapped entry is compared with prfList[0]
        /// to prfList[3] in turn and the first equal label wins, so two labels with the same text
        /// would both open the first matching screen.
        /// </summary>
        void OnItemClick(object sender, int position)
        {
            try
            {
                // Highlights the tapped row before leaving, so it stays marked until OnResume
                // clears it.
                preferenceAdapter.selectedIndex = position;
                preferenceAdapter.NotifyDataSetChanged();

                if (preferenceAdapter.preferenceNames[position] == prfList[0])
                {
                    Intent intent = new Intent(this, typeof(PreferenceMeasureActivity));
                    StartActivity(intent);
                    // Called right after StartActivity so the enter and exit animations replace
                    // the default transition.
                    OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }

                else if (preferenceAdapter.preferenceNames[position] == prfList[1])
                {
                    Intent intent = new Intent(this, typeof(PreferenceOutlookActivity));
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }

                else if (preferenceAdapter.preferenceNames[position] == prfList[2])
                {
                    Intent intent = new Intent(this, typeof(PreferenceMenuActivity));
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }

                else if (preferenceAdapter.preferenceNames[position] == prfList[3])
                {
                    Intent intent = new Intent(this, typeof(PreferenceLocationActivity));
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }
            }
            catch
            {
            }
        }

    }


}
