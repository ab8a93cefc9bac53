/*
 * Declares the contract the Android screens call for server-backed work: serial-key and user
 * login, logout, store hierarchies, resources, menus, week-to-date, month-to-date and yesterday's
 * stats, diary notes, saved preferences, zones and league details. Most members take the current
 * User and return a result object, and several also take a store id. Only ValidateObject and
 * NavigateToLandingPage take Android Activity or Context.
 */
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    /// <summary>
    /// all the UI services are defined here.
    /// </summary>
    public interface IUIService
    {
        SerialKey AuthenticateSerialKey(string serialKey);

        User AuthenticateUser(User user);

        User Logout(User user);

        StoreDetails GetPreferableStores(User user);

        StoreDetails GetHierarchyStores(User user,int storeId);

        StoreDetails GetHierarchyUserStore(User user, int storeId);

        ResourceDetails GetResource(User user);

        ResourceDetails GetInitialResources(int LanguageCode);

        MenuDetails GetMenus(User user);

        StatusDetails GetWeekToDateStats(User user, int StoreId);

        StatusDetails GetMonthToDateStats(User user, int StoreId);

        StatusDetails GetYesterdaysStatus(User user, int StoreId);

        StatusDetails GetYesterdaysStatusWIC(User user, int StoreId);

        /// <summary>
        /// Takes an integer day offset instead of a store id, unlike the stats calls above it.
        /// </summary>
        OutlookForTodayDetails GetOutlookForToday(User user, int dayOffset);

        SummaryDetails GetSummaryDetails(User user);

        StoreDetails UpdatePreferableStore(User user, int storeId);

        StoreModel CheckPreferableStoreStorage(User user);
        string CheckSampleAPI();

        string GetResourceValue(string resourceName);

        CommentDetails GetDiaryComments(User user, int categoryId);

        CategoryDetails GetDiaryCategories(User user);

        DiaryDetails SaveDiaryNotes(User user, DiaryDetails Details);

        /// <summary>
        /// The selected ids arrive as one string, so callers must format them the way the
        /// implementation parses them.
        /// </summary>
        User SaveMeasures(User user, string Ids);

        User SaveMenus(User user, string Ids);

        User SaveOutlookForTodayPreference(User user, string sPreference);

        OutlookForTodayDetails GetOutlookForTodayPreference(User user);

        MeasuresDetails GetMeasures(User user);

        WhatIfImageDetails GetWhatIfImages(User user);

        /// <summary>
        /// The activity defaults to null, so callers without an Activity can still validate a
        /// ServiceDetails result.
        /// </summary>
        bool ValidateObject(ServiceDetails model, global::Android.App.Activity activity = null);

        /// <summary>
        /// Activity and menuTitle default to null and an empty string, so a Context alone is enough
        /// to call it.
        /// </summary>
        void NavigateToLandingPage(global::Android.Content.Context context, global::Android.App.Activity activity = null, string menuTitle = "");

        PreferenceNames GetPreferredNames(User user,int StoreId);

        RequestCallBack GetRequestCallBackData(User user);

        AppSettingsDetails GetAppSettings(User user,string SettingsName);

        User GetPreferredSelectedMeasure(User user);

        PreferenceMeasure AddPreferredSelectedMeasure(User user, int measureId);
        
        /// <summary>
        /// Needs no User, only a version string and a platform name.
        /// </summary>
        AppInfo CheckForceUpdate(string versionNo, string platform);

        TodaysStatsDetails GetTodaysStatsDetails(User user, int storeId);

        User InsertPageVisit(User user,string MenuName, string ErrorMessage);
        FilterData GetFilterData(User user,string ErrorMessage);

        OccupansiDetails GetOccupansiDetails(User user, int storeId, string zoneCode);

        ZoneDetails GetZoneDetails(User user, int storeId);
        StoreDetails GetHierarchyStoresOcc(User user, int storeId);
        StoreDetails GetHierarchyUserStoreOcc(User user, int storeId);

        LeagueDetails GetLeagueDetails(User user,int StoreId);
        /// <summary>
        /// Takes no arguments and no User.
        /// </summary>
        LaunchAppLanguageCodeDetails GetInitialLanguage();

    }
}
