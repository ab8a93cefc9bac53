/*
 * Declares the app's service operations. Nearly every call takes a User; AuthenticateSerialKey,
 * CheckSampleAPI, GetResourceValue, CheckForceUpdate, GetInitialLanguage and GetInitialResources
 * need none. Every member returns a Task except GetResourceValue. Most results derive from
 * ServiceDetails, so callers can read IsValid, Message, IsValidToken and IsNetworkAvailable on
 * them.
 */
using System.Threading.Tasks;

namespace ALNERA.Services
{
    public interface IIPSOSService
    {
        Task<SerialKey> AuthenticateSerialKey(string serialKey);
        Task<User> AuthenticateUser(User user);
        Task<User> Logout(User user);
        Task<string> CheckSampleAPI();
        Task<StoreDetails> GetPreferableStores(User user);
        Task<User> GetPreferredSelectedMeasure(User user);
        /// <summary>
        /// Unlike GetPreferredSelectedMeasure, which returns a User, this takes the measure ID as
        /// its own argument and returns a PreferenceMeasure.
        /// </summary>
        Task<PreferenceMeasure> AddPreferredSelectedMeasure(User user,int measureId);
        Task<StoreDetails> GetHierarchyStores(User user,int storeId);
        Task<StoreDetails> GetHierarchyUserStore(User user, int storeId);
        Task<ResourceDetails> GetResource(User user);

        Task<MenuDetails> GetMenus(User user);

        /// <summary>
        /// The four stats calls share one shape: a User and store ID go in, and StatusDetails comes
        /// out.
        /// </summary>
        Task<StatusDetails> GetWeekToDateStats(User user, int storeId);

        Task<StatusDetails> GetMonthToDateStats(User user, int storeId);

        Task<StatusDetails> GetYesterdaysStatus(User user, int storeId);

        Task<StatusDetails> GetYesterdaysStatusWIC(User user, int storeId);
        Task<CommentDetails> GetDiaryComments(User user, int categoryId);

        Task<CategoryDetails> GetDiaryCategories(User user);

        /// <summary>
        /// DiaryDetails is both argument and result, so one type carries the entry out and the
        /// status fields back.
        /// </summary>
        Task<DiaryDetails> SaveDiaryNotes(User user, DiaryDetails Details);

        Task<OutlookForTodayDetails> GetOutlookForToday(User user,int dayOffset);
        Task<SummaryDetails> GetSummaryDetails(User user);
        Task<StoreDetails> UpdatePreferableStore(User user, int storeId);
        /// <summary>
        /// Returns a bare StoreModel rather than StoreDetails, so this result has no IsValid or
        /// Message to check.
        /// </summary>
        Task<StoreModel> CheckPreferableStoreStorage(User user);
        string GetResourceValue(string resourceName);

        /// <summary>
        /// IDs travel as one string, so a selection of several IDs has to be packed into it before
        /// the call; SaveMenus takes the same form.
        /// </summary>
        Task<User> SaveMeasures(User user, string Ids);

        Task<User> SaveMenus(User user, string Ids);

        Task<User> SaveOutlookForTodayPreference(User user, string sPreference);

        Task<OutlookForTodayDetails> GetOutlookForTodayPreference(User user);
        Task<MeasuresDetails> GetMeasures(User user);
        
        Task<WhatIfImageDetails> GetWhatIfImages(User user);
        Task<PreferenceNames> GetPreferredNames(User user,int storeId);

        Task<RequestCallBack> GetRequestCallBackData(User user);

        Task<AppSettingsDetails> GetAppSettings(User user, string SettingsName);

        Task<AppInfo> CheckForceUpdate(string versionNo, string platform);
        Task<TodaysStatsDetails> GetTodaysStatsDetails(User user, int storeId);
        Task<User> InsertPageVisit(User user, string MenuName, string ErrorMessage);
        Task<FilterData> GetFilterData(User user, string ErrorMessage);
        Task<OccupansiDetails> GetOccupansiDetails(User user, int storeId, string zoneCode);
        Task<ZoneDetails> GetZoneDetails(User user, int storeId);
        /// <summary>
        /// Same parameters and result type as GetHierarchyStores and GetHierarchyUserStore.
        /// </summary>
        Task<StoreDetails> GetHierarchyStoresOcc(User user, int storeId);
        Task<StoreDetails> GetHierarchyUserStoreOcc(User user, int storeId);
        Task<LeagueDetails> GetLeagueDetails(User user, int StoreId);
        Task<LaunchAppLanguageCodeDetails> GetInitialLanguage();
        Task<ResourceDetails> GetInitialResources(int LanguageCode);
    }
}
