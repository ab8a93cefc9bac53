/*
 * Client for a remote HTTP service used by a mobile app: it checks serial keys, logs users in and
 * out, and reads or saves stores, measures, menus, outlook, diary, occupancy and league data.
 * Nearly every request method joins ServiceURL with a fixed route and posts through the shared
 * IHttpClient wrapper. On a success status it deserializes the JSON body with Newtonsoft, then
 * calls FillResponseDetails to set IsValid, Message and, for a rejected token, IsValidToken on the
 * result object. The calls made after login read the SerialKey, Token, UserName and language
 * fields that AuthenticateUser and the caller keep on the User. Failures come back as Message text
 * rather than thrown exceptions, except in CheckSampleAPI. User-facing texts are resolved by
 * GetResourceValue from the static AppSession.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ALNERA.Services.Model;
using System.Net.Http.Headers;

namespace ALNERA.Services
{
    /// <summary>
    /// Keeps no per-user state between calls: each method takes a User or plain values and returns
    /// a result object. The only instance data is the base URL, the default language id and the
    /// HTTP wrapper, and after the constructor no member assigns any of them, so one instance can
    /// serve any number of calls in any order.
    /// </summary>
    public class ALNERAService : IIPSOSService
    {
        /// <summary>
        /// Every request in this class, including the pre-login and sample calls, goes through this
        /// one wrapper instance. The constructor is the only place that assigns it.
        /// </summary>
        IHttpClient httpClient;
        /// <summary>
        /// Fallback language id that AuthenticateUser gives the user when the login response has no
        /// LanguageId header or an empty one. Nothing changes it after initialization.
        /// </summary>
        int ServiceLanguageID = 1;
        /// <summary>
        /// Base address that every method joins with its route by plain string concatenation. Each
        /// route begins with '/', so a base ending in '/' produces a doubled slash in every request
        /// URL.
        /// </summary>
        string ServiceURL = string.Empty;
        public enum MobilePlatform
        {
            iOS,
            Android

        }

        /// <summary>
        /// Reads the base URL from the environment once, at construction, so later changes to the
        /// variable have no effect on this instance. The ?? fallback to the built-in default
        /// applies only when the variable is unset: an empty value is kept, and every request URL
        /// then consists of the route alone.
        /// </summary>
        public ALNERAService()
        {
            ServiceURL = Environment.GetEnvironmentVariable("ALNERA_SERVICE_URL") ?? "https://enterprisewebapi.example";
            httpClient = new HttpClientWrapper();
        }

        /// <summary>
        /// Asks the service whether a serial key is known and reports the answer on a new SerialKey
        /// object rather than by throwing. The key is sent as the SiteName query value, appended as
        /// given, with no encoding in this method. The request is a POST with no body.
        /// </summary>
        public async Task<SerialKey> AuthenticateSerialKey(string SerialKeyValue)
        {
            var route = "/api/Serial?SiteName=";
            var fullURL = this.ServiceURL + route + SerialKeyValue;


            SerialKey serialKey = new SerialKey();
            serialKey.SerialKeyValue = SerialKeyValue;
            // Set before the request and never cleared, so it stays true even when the catch block
            // records an exception.
            serialKey.IsNetworkAvailable = true;
            // Resolved before the try so that both failure branches show the same localized text.
            // If resources aren't loaded yet, GetResourceValue returns the label name itself, so
            // the user sees 'INVALIDCOMPANYID'.
            string Message = GetResourceValue(EnumResourceLabels.INVALIDCOMPANYID.ToString());
            try
            {
                // Starts invalid so that every path except the exact 'true' body ends with IsValid
                // false.
                serialKey.IsValid = false;

                HttpResponseMessage response = await httpClient.HttpClientRequest(fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    var retValue = response.Content.ReadAsStringAsync().Result;
                    // This is an exact, case-sensitive string comparison. A JSON-quoted "true",
                    // 'True', or 'true' followed by a newline all count as an unknown key and get
                    // the invalid-company message.
                    if (retValue == "true")
                    {
                        // The success text is a fixed English string, not a resource lookup.
                        serialKey.Message = "Key Found";
                        serialKey.IsValid = true;
                    }
                    else
                    {
                        serialKey.Message = Message;
                    }
                }
                else
                {
                    serialKey.Message = Message;
                }



            }
            catch (Exception e)
            {
                serialKey.IsValid = false;
                // Connection or wrapper failures arrive here, and the exception text becomes the
                // message the caller displays.
                serialKey.Message = e.Message;
            }

            return serialKey;
        }
        /// <summary>
        /// Logs in with the user's name, password and serial key. On success it writes the session
        /// token and language id back onto the same User object and returns it. The other
        /// post-login calls in this class take user.Token and user.SerialKey for their
        /// ServiceHeader, so they depend on this method having filled them.
        /// </summary>
        public async Task<User> AuthenticateUser(User user)
        {
            user.IsValid = false;
            var route = "/api/AuthToken/Login";
            var fullURL = this.ServiceURL + route;
            try
            {
                // The three values are joined with ':' into one string and passed to the wrapper
                // together with the Basic scheme. For example, user name 'u1', password 'p1' and
                // key 'K9' give 'u1:p1:K9'.
                var AuthenticationKey = user.UserName + ":" + user.Password + ":" + user.SerialKey;
                HttpResponseMessage response = await httpClient.HttpClientRequest(AuthenticationKey, fullURL, HttpMethod.Post, true, HttpClientWrapper.AuthorizationScheme.Basic);

                if (response.IsSuccessStatusCode)
                {
                    // The language comes back in a response header, not in the body.
                    // GetHeaderValue returns an empty string when the header is absent, and that
                    // empty string selects the default language below.
                    var sLanguageId = GetHeaderValue(response.Headers, "LanguageId");
                    if (string.IsNullOrEmpty(sLanguageId))
                        user.LanguageId = ServiceLanguageID;
                    else
                        user.LanguageId = Convert.ToInt32(sLanguageId);

                    // A missing Token header yields an empty string, and the user is still marked
                    // valid.
                    user.Token = GetHeaderValue(response.Headers, "Token");
                    user.IsValid = true;
                    // On success, Message holds the HTTP reason phrase, for example 'OK'.
                    user.Message = response.ReasonPhrase;

                }
                else
                {
                    // Every non-success status maps to the invalid-credentials label, not only
                    // authentication-related statuses.
                    user.Message = GetResourceValue(EnumResourceLabels.INVALIDUSERNAMEORPASSWORD.ToString());
                }
            }
            catch (Exception e)
            {
                user.IsValid = false;
                user.Message = e.Message;
            }
            return user;
        }


        /// <summary>
        /// Returns the first value of a response header, or an empty string when the header isn't
        /// present; callers treat the empty string as 'not sent'. If a header appears more than
        /// once, only its first value is used. The empty catch turns the missing-header exception
        /// into that empty result.
        /// </summary>
        private string GetHeaderValue(System.Net.Http.Headers.HttpResponseHeaders headers, string key)
        {
            string sReturn = string.Empty;
            IEnumerable<string> values = null;
            try
            {
                // GetValues throws if the header value is not present
                values = headers.GetValues(key);
            }
            catch
            {
            }

            if (values != null)
                sReturn = values.ToArray()[0];

            return sReturn;
        }

        /// <summary>
        /// Ends the server session for user.Token and reports the outcome on the same User. The
        /// token is sent twice: in the query string and in the ServiceHeader. Like
        /// AuthenticateSerialKey, it appends the value to the query as given.
        /// </summary>
        public async Task<User> Logout(User user)
        {
            var route = "/api/Mobile/Logout?tokenId=";
            var fullURL = this.ServiceURL + route + user.Token;


            string Message = GetResourceValue(EnumResourceLabels.ERRORWHILELOGOUT.ToString());
            try
            {
                // Unlike the other calls, IsValid starts as true here. It becomes false on a body
                // other than 'true', on a failed status through FillResponseDetails, or on an
                // exception.
                user.IsValid = true;
                // A ServiceHeader pairs the serial key with the session token, and every
                // post-login call passes one to the wrapper. When the server rejects the token,
                // FillResponseDetails recognizes it by the 'Invalid Token' reason phrase.
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    var retValue = response.Content.ReadAsStringAsync().Result;
                    // The same exact-match rule as in AuthenticateSerialKey applies: only the four
                    // characters true count as a successful logout.
                    if (retValue == "true")
                    {
                        user.Message = GetResourceValue(EnumResourceLabels.LOGGEDOUTSUCCESSFULLY.ToString());
                        user.IsValid = true;
                    }
                    else
                    {
                        user.Message = Message;
                        user.IsValid = false;
                    }
                }
                else
                {
                    // A failed status goes through FillResponseDetails. If the reason phrase is
                    // 'Invalid Token', the user sees the session-expired text instead of
                    // ERRORWHILELOGOUT, and IsValidToken is cleared.
                    FillResponseDetails(user, response, EnumResourceLabels.ERRORWHILELOGOUT.ToString());
                }
            }
            catch (Exception e)
            {
                user.IsValid = false;
                user.Message = e.Message;
            }
            return user;
        }
        /// <summary>
        /// Fetches summary figures for the user's current store (user.StoreId) in the description
        /// language. Unlike most fetchers, it replaces the whole result object with the
        /// deserialized body, so only fields present in the JSON survive. FillResponseDetails then
        /// sets IsValid and Message on that new object.
        /// </summary>
        public async Task<SummaryDetails> GetSummaryDetails(User user)
        {
            SummaryDetails Details = new SummaryDetails();
            Details.IsValid = false;
            var route = "/api/Mobile/AllSummaryDetails";
            var fullURL = this.ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                // The store id comes from the user here. The hierarchy, stats and occupancy calls
                // take it as a parameter instead.
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = user.StoreId,
                    LanguageId = user.DescLanguageId
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details = JsonConvert.DeserializeObject<SummaryDetails>(response.Content.ReadAsStringAsync().Result);
                }
                // This runs on both success and failure. On success it sets IsValid to true, which
                // is why the result starts as false; on failure it replaces Message with the
                // localized error label.
                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHINGSUMMARY.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }

            return Details;
        }
        /// <summary>
        /// Lists the measures available to the user. No store id is sent, only the user name and
        /// the description language.
        /// </summary>
        public async Task<MeasuresDetails> GetMeasures(User user)
        {


            MeasuresDetails resources = new MeasuresDetails();
            resources.IsValid = false;



            var route = "/api/Mobile/GetMeasures";
            var fullURL = this.ServiceURL + route;


            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    LanguageId = user.DescLanguageId
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    resources.Measures = JsonConvert.DeserializeObject<List<MeasureModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(resources, response, EnumResourceLabels.ERRORFETCHINGMEASURES.ToString());

            }
            catch (Exception e)
            {
                resources.IsValid = false;
                resources.Message = e.Message;
            }

            return resources;
        }
        /// <summary>
        /// Fetches the stores under the given hierarchy node. The language goes in
        /// StoresHeader.DescLanguageId, whereas GetHierarchyUserStore puts the same
        /// user.DescLanguageId value in LanguageId. Each route receives the value in a different
        /// field, so keep each call's field as it is when editing.
        /// </summary>
        public async Task<StoreDetails> GetHierarchyStores(User user, int storeId)
        {
            StoreDetails storeDetails = new StoreDetails();
            storeDetails.IsValid = false;

            var route = "/api/Mobile/HierarchyAPPStores_V1";
            var fullURL = ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    DescLanguageId = user.DescLanguageId,
                    StoreId = storeId
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    storeDetails.Stores = JsonConvert.DeserializeObject<List<StoreModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(storeDetails, response, EnumResourceLabels.ERRORFETCHINGSTORES.ToString());
            }
            catch (Exception e)
            {
                storeDetails.IsValid = false;
                storeDetails.Message = e.Message;
            }
            return storeDetails;
        }

        /// <summary>
        /// Uses the same request shape and result handling as GetHierarchyStores, against a
        /// different route and with the description language carried in LanguageId.
        /// </summary>
        public async Task<StoreDetails> GetHierarchyUserStore(User user, int storeId)
        {
            StoreDetails storeDetails = new StoreDetails();
            storeDetails.IsValid = false;

            var route = "/api/Mobile/GetHierarchyUserStore";


            var fullURL = ServiceURL + route;



            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    LanguageId = user.DescLanguageId,
                    StoreId = storeId
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    storeDetails.Stores = JsonConvert.DeserializeObject<List<StoreModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(storeDetails, response, EnumResourceLabels.ERRORFETCHINGSTORES.ToString());
            }
            catch (Exception e)
            {
                storeDetails.IsValid = false;
                storeDetails.Message = e.Message;
            }
            return storeDetails;
        }
        /// <summary>
        /// Lists the stores the user can choose from. Only the user name is set in StoresHeader;
        /// the store and language fields keep their defaults.
        /// </summary>
        public async Task<StoreDetails> GetPreferableStores(User user)
        {
            StoreDetails storeDetails = new StoreDetails();
            storeDetails.IsValid = false;

            var route = "/api/Mobile/GetAllStores";

            var fullURL = ServiceURL + route;

            try
            {


                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    storeDetails.Stores = JsonConvert.DeserializeObject<List<StoreModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(storeDetails, response, EnumResourceLabels.ERRORFETCHINGSTORES.ToString());
            }
            catch (Exception e)
            {
                storeDetails.IsValid = false;
                storeDetails.Message = e.Message;
            }
            return storeDetails;
        }
        /// <summary>
        /// Saves storeId as the user's preferred store. The response body is never read, so the
        /// returned StoreDetails carries only IsValid and Message from FillResponseDetails, with
        /// Stores left unset.
        /// </summary>
        public async Task<StoreDetails> UpdatePreferableStore(User user, int storeId)
        {
            StoreDetails storeDetails = new StoreDetails();
            storeDetails.IsValid = false;

            var route = "/api/Mobile/AddPreferredStore";
            var fullURL = ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = storeId,
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                FillResponseDetails(storeDetails, response, EnumResourceLabels.ERRORSAVINGSTORES.ToString());
            }
            catch (Exception e)
            {
                storeDetails.IsValid = false;
                storeDetails.Message = e.Message;
            }
            return storeDetails;
        }
        /// <summary>
        /// Asks the service which store is saved for the user and returns a StoreModel holding only
        /// hierarchyID, or null. Null covers every unsuccessful case: a non-success status, a body
        /// that isn't an integer, an id of zero, and any exception. Callers therefore test for null
        /// instead of reading IsValid or Message, which this method never sets.
        /// </summary>
        public async Task<StoreModel> CheckPreferableStoreStorage(User user)
        {
            StoreModel storeModel = new StoreModel();
            var route = "/api/Mobile/ValidateStore";
            var fullURL = ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    int storeId = 0;
                    // For example, a body of '57' gives hierarchyID 57. A body of '' or 'abc'
                    // fails TryParse, which leaves 0, so the method returns null exactly as it
                    // does for a stored 0.
                    int.TryParse(response.Content.ReadAsStringAsync().Result, out storeId);
                    if (storeId != 0)
                    {
                        storeModel.hierarchyID = storeId;
                    }
                    else
                    {
                        storeModel = null;
                    }
                }
                else
                {
                    storeModel = null;
                }
            }
            catch (Exception)
            {
                storeModel = null;
            }
            return storeModel;
        }
        /// <summary>
        /// Keys for localized text. Callers pass member.ToString() to GetResourceValue, so each
        /// member's name is its lookup key, and renaming a member changes which resource it finds.
        /// Because the lookup lowercases both sides, members that differ only in case resolve to
        /// the same resource entry: for example BACK and Back, DAY, Day and day, SELECT and Select,
        /// or LASTHOUR and LastHour.
        /// </summary>
        public enum EnumResourceLabels
        {
            Login,
            Password,
            SerialNumber,
            Submit,
            UserName,

            ADD,
            ADDTEXT,
            CHANGEMENU,
            CHANGETHEMEASURES,
            CHANGETHEPREFERREDSTORE,
            CHANGETODAYSOUTLOOK,

            CommentName,
            DATE,
            ENTERPHONENUMBER,
            FOOTERTEXT,
            FromDate,
            ToDate,
            HIGHESTTRAFFICHOUR,
            IMPROVEMENTSAMEDAYLASTWEEK,
            IMPROVEMENTSAMEDAYLASTYEAR,
            LOWESTCONVERSIONRATEHOUR,
            MENU,
            NOMESSAGE,
            RECORDCONVERSIONRATE,
            SELECTADATETHISWEEK,
            SELECTCATEGORY,
            SELECTCOMMENT,
            SEND,
            TRAFFICOUTLOOKTODAY,
            YESTERDAY,
            WEEK,
            PREVIOUSWEEK,
            SAMELASTWEEKYEAR,
            NOINTERNET,
            SELECT,


            // Error messages

            BLANKCOMPANYID,
            BLANKUSERPWD,
            COMMENTSADDED,
            ERRORWHILELOGOUT,
            LOGGEDOUTSUCCESSFULLY,
            /// <summary>
            /// AuthenticateSerialKey shows this label both for a body other than 'true' and for a
            /// failed status.
            /// </summary>
            INVALIDCOMPANYID,
            INVALIDUSERNAMEORPASSWORD,
            ERRORFETCHINGSUMMARY,
            ERRORFETCHINGMEASURES,
            ERRORFETCHINGSTORES,
            ERRORSAVINGSTORES,
            ERRORFETCHINGRESOURCES,
            ERRORFETCHINGMENUS,
            ERRORSAVINGMENUS,
            ERRORSAVINGMEASURES,
            ERRORFETCHINGWEEKTODATE,
            ERRORFETCHINGYESTERDAY,
            ERRORSAVINGOUTLOOK,
            ERRORFETCHINGOUTLOOK,
            ERRORFETCHDIARYCOMMENTS,
            ERRORFETCHDIARYCATEGORIES,
            ERRORSAVEDIARY,
            ERRORFETCHWHATIF,

            SELECTANYSTORE,
            REFRESH,
            /// <summary>
            /// FillResponseDetails shows this label whenever a failed response's trimmed reason
            /// phrase is exactly 'Invalid Token'.
            /// </summary>
            SESSIONEXPIRED,
            COMPANYURL,
            NETWORKUNAVAILABLE,
            MANDATORY,
            DATERANGE,
            PREFSTORE,
            PREFMEASURES,
            PREFOUTLOOK,
            PREFMENUS,
            PREFOUTLOOKTEXT,
            COMINGSOON,
            PREFERREDSTORE, // used with preferences 
            KEYONLYNUMBERS,
            EXCEEDS100,
            FILLBOTHFROMTOTIME,
            FROMTIMEGREATERTHANTO,
            PLEASEENTERAVALUE,
            SUMMARY,
            DIARYCOMMENTS,
            DIARYDATE,
            FROMTIME,
            TOTIME,
            NOEMAILCONFIGURED,
            ERRORFETCHPREFERRENCENAMES,
            ERRORFETCHREQUESTACALLBACK,
            LOGOUT,
            CLEARURL,
            INCLUDESSCRIPT,
            ALL,
            TOP1,
            TOP2,
            TOP3,
            NOTRANSACTIONS,
            SHOWMEASURESLIST,
            SHOWYESTERDAY,
            MONTH,
            SAMELASTMONTHYEAR,
            UPDATEYOURAPP,
            SELECTEDMENUNOTAVAILABLE,
            REMEMBERPASSWORD,
            HIGHESTCONVERSIONRATEHOUR,
            LOWESTTRAFFICHOUR,
            MEASURESSHOWN,
            TODAYSSTATS,
            ERRORFILTERDATA,
            TIME,
            TRAFFIC,
            ERRORFETCHINGSHOWFILTER,
            LEAGUE,
            DAY,
            ERRORFETCHINGLEAGUE,
            Region,
            BTNEMAIL,
            LBLDATE,
            SHOWTODAY,
            LASTHOUR,
            NOTODAYAVB,
            STORE,
            ATV,
            CONVERSION,
            POSITION,
            BACK,
            UPDATE1,
            MONDAY,
            TUESDAY,
            WEDNESDAY,
            THURSDAY,
            FRIDAY,
            SATURDAY,
            SUNDAY,
            AC_Fusionhub,
            AC_SubmitButton,
            ActivityButtonBack,
            ActivityButtonUpdate,
            AllStore,
            AppUpdateInformation,
            ApplicationPreferenceSelectLocationValidation,
            Back,
            CHANGE_URL,
            CN_RATE,
            CORRESPONDENTCONVERSIONHOUR,
            COS_COUNT,
            COS_RATE,
            COS_VALUE,
            DA_Add,
            DA_Date,
            DA_FromTIme,
            DA_InvalidNote,
            DA_NoteButton,
            DA_ToTime,
            Day,
            DayFilterDefaultLabel,
            EMPTYUSERORPASSWORD,
            EMesg_BlankFusion,
            EMesg_DiaryAdded,
            EMesg_Diary_Enter_AllFields,
            EMesg_Diary_Enter_Time_difference,
            EMesg_Diary_FromTime_Mandatory,
            ENTERBETWEEN0_100,
            Email,
            FIX_Category,
            FIX_Category_Select,
            FIX_Comment,
            FooterDateHeader,
            FooterHeader,
            Group,
            Header_Store,
            HierarchyLabelsSingular,
            INVALIDVALUE,
            LOCALSTORE,
            LOGIN_HEADER_DESCRIPTION,
            Last28Days,
            Last7Days,
            LastHour,
            Last_7_Days,
            Last_7_days,
            LeftNav_Trending_All,
            Location,
            MTDLW,
            Measure,
            MeasuresLayoutBottomLabel,
            MeasuresLayoutTopLabel,
            NA_ChangeMultilingualConnectButton,
            NA_ConnectProperlyMessage,
            NA_RetryConnectButton,
            NA_UnableToConnectionMessage,
            NOCONVERSIONDATAISAVAILABLE,
            NOSTORESFOUND,
            NOTE,
            NOT_SELECTED,
            Outlets,
            OutlookForToday,
            PASSWORD_LOGIN_DESCRIPTION,
            PreferenceMeasure,
            PreferenceMenu,
            PreferenceOutlook,
            Progress_Please_Wait,
            REMEMBER_PASSWORD,
            REPORTDATE,
            SELECTALL,
            STORELEVELVALIDATION,
            STORESELECTION,
            SUBMIT,
            ScoreCardAll,
            Select,
            SelectHint,
            SummaryView,
            TODAY,
            TODAY_ACTIVITES,
            Today,
            TopTraffic,
            Traffic_Title4,
            UIPeriod,
            UPDATESERVERADDRESS,
            USERNAME_LOGIN_DESCRIPTION,
            UpdateText,
            WebrptLocationLabel,
            WeekToDate,
            YESTERDAY_ACTIVITES,
            comments,
            comparison,
            day,
            displayDate,
            email,
            lastWeek,
            lblsessionexpire,
            location,
            measure,
            sameDayLastWeek,
            selectStore,
            strAllStores,
            strAppHeaderLogin,
            strChangeService,
            strForceAppVersionUpdateMsg,
            strno_stores_found,
            this_Week,
            this_month,
            totalNumberOfNonReportableInvalids,
            totalNumberOfReportableInvalids,
            totalNumberOfStoresOpen,
            weekDay,
            yesterday,
        }
        /// <summary>
        /// Saves the user's chosen menus by passing Ids unchanged as PreferencesName. This class
        /// neither parses nor validates its format.
        /// </summary>
        public async Task<User> SaveMenus(User user, string Ids)
        {

            var route = "/api/Mobile/UpdateAllUserMenusV2";

            user = await SavePreference(user, Ids, route, EnumResourceLabels.ERRORSAVINGMENUS.ToString());
            return user;
        }
        /// <summary>
        /// Works like SaveMenus, but for measures, with its own route and error label.
        /// </summary>
        public async Task<User> SaveMeasures(User user, string Ids)
        {
            var route = "/api/Mobile/UpdateUserMeasures";
            user = await SavePreference(user, Ids, route, EnumResourceLabels.ERRORSAVINGMEASURES.ToString());
            return user;
        }
        /// <summary>
        /// Sends the app version and a platform name before login, so no ServiceHeader or token is
        /// involved. On a failed status, AppInfoDetail is left unset and Message isn't touched.
        /// Only an exception fills Message, and IsValid is never set here.
        /// </summary>
        public async Task<AppInfo> CheckForceUpdate(string versionNo, string platform)
        {
            AppInfo appInfo = new AppInfo();
            var route = "/api/Serial/LaunchAppVersionInfo";
            var fullURL = this.ServiceURL + route;


            LaunchAppHeader launchAppHeader = new LaunchAppHeader()
            {
                VersionNo = versionNo,
                MobilePlatform = platform
            };


            try
            {

                HttpResponseMessage response = await httpClient.HttpClientRequest<LaunchAppHeader>(launchAppHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    appInfo.AppInfoDetail = JsonConvert.DeserializeObject<List<AppInfoDetail>>(response.Content.ReadAsStringAsync().Result);
                }

            }
            catch (Exception e)
            {
                appInfo.Message = e.Message;
            }

            return appInfo;
        }
        /// <summary>
        /// Shared save path for preference lists: it posts the user name and Ids to the given route
        /// and lets FillResponseDetails record the outcome on the User. ErrorMessage is a resource
        /// label name. On a failed status it is resolved through GetResourceValue, and it is shown
        /// as written when no resource matches.
        /// </summary>
        public async Task<User> SavePreference(User user, string Ids, string route, string ErrorMessage)
        {
            user.IsValid = false;
            var fullURL = this.ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                PreferenceHeader preferenceHeader = new PreferenceHeader()
                {
                    UserName = user.UserName,
                    PreferencesName = Ids
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, preferenceHeader, fullURL, HttpMethod.Post);
                FillResponseDetails(user, response, ErrorMessage);
            }
            catch (Exception e)
            {
                user.IsValid = false;
                user.Message = e.Message;
            }
            return user;
        }
        /// <summary>
        /// This method and the three after it are thin wrappers. Each picks a route and an error
        /// label and delegates to GetStatus, which sends the user name, the given store id and the
        /// description language.
        /// </summary>
        public async Task<StatusDetails> GetWeekToDateStats(User user, int storeId)
        {
            var route = "/api/Mobile/AllWeekToDateStats";

            return await GetStatus(user, storeId, route, EnumResourceLabels.ERRORFETCHINGWEEKTODATE.ToString());
        }
        public async Task<StatusDetails> GetMonthToDateStats(User user, int storeId)
        {
            var route = "/api/Mobile/AllMonthToDateStats";

            return await GetStatus(user, storeId, route, EnumResourceLabels.ERRORFETCHINGWEEKTODATE.ToString());
        }
        public async Task<StatusDetails> GetYesterdaysStatus(User user, int storeId)
        {
            var route = "/api/Mobile/AllYesterdayStats";

            return await GetStatus(user, storeId, route, EnumResourceLabels.ERRORFETCHINGYESTERDAY.ToString());
        }

        // For WIC Applications
        public async Task<StatusDetails> GetYesterdaysStatusWIC(User user, int storeId)
        {
            var route = "/api/Mobile/YesterdayStatsWIC";

            return await GetStatus(user, storeId, route, EnumResourceLabels.ERRORFETCHINGYESTERDAY.ToString());
        }

        /// <summary>
        /// Posts the user name, storeId and description language to the given route. On success it
        /// deserializes a StatusModel list into StatusList, then records the outcome through
        /// FillResponseDetails, with ErrorMessage as the fallback label.
        /// </summary>
        private async Task<StatusDetails> GetStatus(User user, int storeId, string route, string ErrorMessage)
        {
            StatusDetails Details = new StatusDetails();
            Details.IsValid = false;
            var fullURL = this.ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = storeId,
                    LanguageId = user.DescLanguageId,
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.StatusList = JsonConvert.DeserializeObject<List<StatusModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(Details, response, ErrorMessage);
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }
            return Details;
        }
        /// <summary>
        /// Saves the chosen outlook setting. The request has the same shape as in SavePreference,
        /// with sPreference sent as PreferencesName to the outlook route and ERRORSAVINGOUTLOOK as
        /// the fallback label.
        /// </summary>
        public async Task<User> SaveOutlookForTodayPreference(User user, string sPreference)
        {
            user.IsValid = false;
            var route = "/api/Mobile/AddTodaysOutlook";
            var fullURL = ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                PreferenceHeader preferenceHeader = new PreferenceHeader()
                {
                    UserName = user.UserName,
                    PreferencesName = sPreference
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, preferenceHeader, fullURL, HttpMethod.Post);
                FillResponseDetails(user, response, EnumResourceLabels.ERRORSAVINGOUTLOOK.ToString());
            }
            catch (Exception e)
            {
                user.IsValid = false;
                user.Message = e.Message;
            }
            return user;
        }
        /// <summary>
        /// Turns an HTTP response into IsValid, Message and IsValidToken on any result that
        /// implements IServiceDetails. Callers run it after deserializing, so body data is kept and
        /// only these fields change. It sets IsValidToken only to false, never back to true. For
        /// example, a response with reason 'Invalid Token ' trims to 'Invalid Token', clears
        /// IsValidToken and shows the SESSIONEXPIRED text, while 'Internal Server Error' shows the
        /// text of the ErrorMessage label.
        /// </summary>
        private void FillResponseDetails(IServiceDetails details, HttpResponseMessage response, string ErrorMessage)
        {

            // The reason phrase is trimmed first, so surrounding spaces don't stop the exact
            // 'Invalid Token' comparison below from matching. On a failure, the branches below
            // overwrite this value.
            details.Message = response.ReasonPhrase.Trim();

            if (response.IsSuccessStatusCode)
            {
                details.IsValid = true;
                return;
            }
            else
            {
                // This is a case-sensitive exact comparison: 'invalid token', or any other
                // wording, falls through to the generic error branch.
                if (details.Message == "Invalid Token")
                {
                    details.Message = GetResourceValue(EnumResourceLabels.SESSIONEXPIRED.ToString());
                    details.IsValidToken = false;
                    details.IsValid = false;
                    return;
                }
                else
                {
                    details.Message = GetResourceValue(ErrorMessage);
                    details.IsValid = false;
                    return;
                }
            }
        }
        /// <summary>
        /// Reads the user's saved outlook choices. It uses a CommentsHeader with no store id,
        /// carrying only the user name and the description language.
        /// </summary>
        public async Task<OutlookForTodayDetails> GetOutlookForTodayPreference(User user)
        {
            OutlookForTodayDetails Details = new OutlookForTodayDetails();
            Details.IsValid = false;

            var route = "/api/Mobile/GetTodaysOutlook_V1";
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                CommentsHeader commentsHeader = new CommentsHeader()
                {
                    UserName = user.UserName,
                    LanguageId = user.DescLanguageId,
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, commentsHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.Preferences = JsonConvert.DeserializeObject<List<OutlookForTodayPreferenceModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHINGOUTLOOK.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }
        /// <summary>
        /// Fetches outlook figures for the user's current store, for a day given relative to today.
        /// dayOffset travels as its decimal string in CommentsHeader.CategoryId; for example, -1
        /// becomes "-1" and 0 becomes "0".
        /// </summary>
        public async Task<OutlookForTodayDetails> GetOutlookForToday(User user, int dayOffset)
        {
            var route = "/api/Mobile/AllOutLookForToday_V1";
            OutlookForTodayDetails Details = new OutlookForTodayDetails();
            Details.IsValid = false;
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                CommentsHeader commentsHeader = new CommentsHeader()
                {
                    UserName = user.UserName,
                    StoreId = user.StoreId,
                    LanguageId = user.DescLanguageId,
                    CategoryId = dayOffset.ToString()
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, commentsHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.ToList = JsonConvert.DeserializeObject<List<OutlookForTodayModel>>(response.Content.ReadAsStringAsync().Result);
                }


                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHINGOUTLOOK.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }
        /// <summary>
        /// Lists diary categories for the current store. Unlike the report fetchers, it sends
        /// user.LanguageId rather than DescLanguageId.
        /// </summary>
        public async Task<CategoryDetails> GetDiaryCategories(User user)
        {
            var route = "/api/Mobile/DiaryCategories";
            CategoryDetails Details = new CategoryDetails();
            Details.IsValid = false;
            var fullURL = ServiceURL + route;
            try
            {

                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = user.StoreId,
                    LanguageId = user.LanguageId
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.Categories = JsonConvert.DeserializeObject<List<CategoryModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHDIARYCATEGORIES.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }
        /// <summary>
        /// Lists the preset diary comments for one category. categoryId is sent as a string in
        /// CommentsHeader.CategoryId; for example, 12 becomes "12". The language is
        /// user.LanguageId, as in GetDiaryCategories.
        /// </summary>
        public async Task<CommentDetails> GetDiaryComments(User user, int categoryId)
        {
            var route = "/api/Mobile/DiaryComments";
            CommentDetails Details = new CommentDetails();
            Details.IsValid = false;
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                CommentsHeader commentsHeader = new CommentsHeader()
                {
                    UserName = user.UserName,
                    StoreId = user.StoreId,
                    LanguageId = user.LanguageId,
                    CategoryId = categoryId.ToString()
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, commentsHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.Comments = JsonConvert.DeserializeObject<List<CommentModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHDIARYCOMMENTS.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }
        /// <summary>
        /// Saves measureId, sent as the CategoryId string, as the preferred measure and returns the
        /// service's integer answer in PreferencesValue. Only a success status touches the result.
        /// On a failed status the new PreferenceMeasure is returned with neither IsValid nor
        /// Message set here, so the session-expired handling of FillResponseDetails does not run
        /// for this call.
        /// </summary>
        public async Task<PreferenceMeasure> AddPreferredSelectedMeasure(User user, int measureId)
        {
            var route = "/api/Mobile/AddAllPreferredSelectedMeasure";
            var fullURL = this.ServiceURL + route;
            PreferenceMeasure preferenceMeasure = new PreferenceMeasure();

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                CommentsHeader commentsHeader = new CommentsHeader()
                {
                    UserName = user.UserName,
                    StoreId = user.StoreId,
                    LanguageId = user.LanguageId,
                    CategoryId = measureId.ToString()
                };
                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, commentsHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    int iPreferencesValue = 0;
                    // A non-numeric body leaves iPreferencesValue at 0; for example, a body of
                    // 'ok' gives PreferencesValue 0.
                    int.TryParse(response.Content.ReadAsStringAsync().Result, out iPreferencesValue);
                    preferenceMeasure.PreferencesValue = iPreferencesValue;
                    FillResponseDetails(preferenceMeasure, response, EnumResourceLabels.ERRORSAVINGMEASURES.ToString());
                    preferenceMeasure.IsValid = true;
                }

            }

            catch (Exception e)
            {
                preferenceMeasure.IsValid = false;
                preferenceMeasure.Message = e.Message;
            }
            return preferenceMeasure;
        }
        /// <summary>
        /// Reads the preferred measure id into user.PreferredSelectedMeasure, where -1 means none.
        /// The success path changes neither IsValid nor Message. A failed status is treated the
        /// same as having no preference: -1, with IsValid set to true.
        /// </summary>
        public async Task<User> GetPreferredSelectedMeasure(User user)
        {
            var route = "/api/Mobile/GetAllPreferredSelectedMeasure";
            var fullURL = this.ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                CommentsHeader commentsHeader = new CommentsHeader()
                {
                    UserName = user.UserName,
                    StoreId = user.StoreId,
                    LanguageId = user.LanguageId,
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, commentsHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    // TryParse sets preferredMeasure to 0 when it fails, so the else branch is
                    // what restores -1. For example, a body of '3' gives 3, and a body of '' gives
                    // -1.
                    int preferredMeasure = -1;
                    if (int.TryParse(response.Content.ReadAsStringAsync().Result, out preferredMeasure))
                        user.PreferredSelectedMeasure = preferredMeasure;
                    else
                        user.PreferredSelectedMeasure = -1;
                }
                else
                {
                    user.IsValid = true;
                    user.PreferredSelectedMeasure = -1;
                }
            }
            catch (Exception e)
            {
                user.IsValid = false;
                user.Message = e.Message;
            }
            return user;
        }
        /// <summary>
        /// Saves a diary entry. The caller's DiaryDetails is both the data passed to the wrapper
        /// and the object returned, so its IsValid and Message are overwritten in place. IsValid is
        /// cleared before the request is made.
        /// </summary>
        public async Task<DiaryDetails> SaveDiaryNotes(User user, DiaryDetails Details)
        {
            var route = "/api/Mobile/AddDiary";
            Details.IsValid = false;
            var fullURL = ServiceURL + route;
            try
            {

                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, Details, fullURL, HttpMethod.Post);

                FillResponseDetails(Details, response, EnumResourceLabels.ERRORSAVEDIARY.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }
        /// <summary>
        /// Fetches the what-if images for the user in the description language. No store id is
        /// sent.
        /// </summary>
        public async Task<WhatIfImageDetails> GetWhatIfImages(User user)
        {
            WhatIfImageDetails Details = new WhatIfImageDetails();
            Details.IsValid = false;

            string route = "/api/Mobile/WhatIfImage";
            string fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    LanguageId = user.DescLanguageId
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.Images = JsonConvert.DeserializeObject<List<WhatIfImageModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHWHATIF.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }
        /// <summary>
        /// Sends a GET to '/posts/1' under the base URL and returns the raw body, or an empty
        /// string on a failed status. There is no try/catch here, so network exceptions reach the
        /// caller, unlike in every other request method of this class.
        /// </summary>
        public async Task<string> CheckSampleAPI()
        {

            var fullURL = ServiceURL + "/posts/1";
            var response = await httpClient.HttpClientRequest(fullURL, HttpMethod.Get);

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                return string.Empty;
            }


        }
        /// <summary>
        /// Fetches the full resource list for the logged-in user, sending only the ServiceHeader.
        /// GetResourceValue applies the language filter later, using AppSession.SelectedLanguageID.
        /// </summary>
        public async Task<ResourceDetails> GetResource(User user)
        {
            ResourceDetails resources = new ResourceDetails();
            resources.IsValid = false;

            var route = "/api/Mobile/Resources_V1";
            var fullURL = this.ServiceURL + route;


            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {

                    resources.Resources = JsonConvert.DeserializeObject<List<Resource>>(response.Content.ReadAsStringAsync().Result);
                }

                FillResponseDetails(resources, response, EnumResourceLabels.ERRORFETCHINGRESOURCES.ToString());
            }
            catch (Exception e)
            {
                resources.IsValid = false;
                resources.Message = e.Message;
            }
            return resources;
        }
        /// <summary>
        /// Returns the text for resourceName in AppSession.SelectedLanguageID and falls back to
        /// resourceName itself. This class only reads AppSession.ResourceDetail, so until that
        /// holds resources, every label resolves to its own name; for example, SESSIONEXPIRED
        /// displays as 'SESSIONEXPIRED'. Matching ignores case through ToLower, and when several
        /// entries match, the first one in the list wins.
        /// </summary>
        public string GetResourceValue(string resourceName)
        {
            if (AppSession.ResourceDetail != null && AppSession.ResourceDetail.Resources != null)
            {
                // resourceName and each entry's resourceName must be non-null, or ToLower throws.
                // This method doesn't catch that exception.
                Resource resource = AppSession.ResourceDetail.Resources.Where(arg => arg.resourceName.ToLower() == resourceName.ToLower() && arg.languageID == AppSession.SelectedLanguageID).FirstOrDefault<Resource>();
                if (resource == null)
                    return resourceName;
                return resource.resourceValue;
            }
            else
            {
                return resourceName;
            }
        }
        /// <summary>
        /// Fetches the resources for LanguageCode before login, sent in a LaunchAppLanguageCode
        /// body with no ServiceHeader. It doesn't use FillResponseDetails: its success and failure
        /// messages are fixed English text. A success sets IsValid to true, while a failed status
        /// leaves IsValid unset.
        /// </summary>
        public async Task<ResourceDetails> GetInitialResources(int LanguageCode)
        {

            string Message = "Not able to retrieve resource details.";
            var route = "/api/Serial/LaunchResources_V1";

            var fullURL = this.ServiceURL + route;

            var resourceDetails = new ResourceDetails();
            var Language = new LaunchAppLanguageCode();
            Language.LanguageID = LanguageCode;

            try
            {

                HttpResponseMessage response = await httpClient.HttpClientRequest<LaunchAppLanguageCode>(Language, fullURL, HttpMethod.Post);

                if (response.IsSuccessStatusCode)
                {
                    resourceDetails.Message = "Resources retrieved successfully";
                    resourceDetails.Resources = JsonConvert.DeserializeObject<List<Resource>>(response.Content.ReadAsStringAsync().Result);
                    resourceDetails.IsValid = true;
                }
                else
                {
                    resourceDetails.Message = Message;
                }
            }
            catch (Exception e)
            {
                resourceDetails.IsValid = false;
                resourceDetails.Message = e.Message;
            }
            return resourceDetails;
        }
        /// <summary>
        /// Fetches the app menus. This is the only call here that sends both LanguageId and
        /// DescLanguageId, each taken from the user's field of the same name.
        /// </summary>
        public async Task<MenuDetails> GetMenus(User user)
        {
            MenuDetails menuDetails = new MenuDetails();
            menuDetails.IsValid = false;
            var route = "/api/Mobile/AppMenusV3";
            var fullURL = this.ServiceURL + route;

            try
            {

                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };

                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    LanguageId = user.LanguageId,
                    DescLanguageId = user.DescLanguageId
                };
                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    menuDetails.Menus = JsonConvert.DeserializeObject<List<MenuModel>>(response.Content.ReadAsStringAsync().Result);
                }

                FillResponseDetails(menuDetails, response, EnumResourceLabels.ERRORFETCHINGMENUS.ToString());


            }
            catch (Exception e)
            {
                menuDetails.IsValid = false;
                menuDetails.Message = e.Message;
            }
            return menuDetails;
        }

        /// <summary>
        /// Fetches the preference names for storeId in the description language and stores them in
        /// Names.
        /// </summary>
        public async Task<PreferenceNames> GetPreferredNames(User user, int storeId)
        {
            PreferenceNames preferredNames = new PreferenceNames();
            preferredNames.IsValid = false;
            var route = "/api/Mobile/GetPreferredNames_V1";
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = storeId,
                    LanguageId = user.DescLanguageId
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    preferredNames.Names = JsonConvert.DeserializeObject<List<PreferenceName>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(preferredNames, response, EnumResourceLabels.ERRORFETCHPREFERRENCENAMES.ToString());
            }
            catch (Exception e)
            {
                preferredNames.IsValid = false;
                preferredNames.Message = e.Message;
            }
            return preferredNames;
        }
        /// <summary>
        /// Fetches callback contact data. Only the UI language is sent, not the user name.
        /// </summary>
        public async Task<RequestCallBack> GetRequestCallBackData(User user)
        {
            RequestCallBack requestCallBack = new RequestCallBack();
            requestCallBack.IsValid = false;
            var route = "/api/Mobile/RequestCallBack";
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    LanguageId = user.LanguageId,
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON array, and only its first element is kept. The ?? keeps
                    // the pre-built object when the array is empty, so FillResponseDetails still
                    // has an object to update.
                    requestCallBack = JsonConvert.DeserializeObject<List<RequestCallBack>>(response.Content.ReadAsStringAsync().Result).FirstOrDefault() ?? requestCallBack;
                }
                FillResponseDetails(requestCallBack, response, EnumResourceLabels.ERRORFETCHREQUESTACALLBACK.ToString());
            }
            catch (Exception e)
            {
                requestCallBack.IsValid = false;
                requestCallBack.Message = e.Message;
            }
            return requestCallBack;
        }
        /// <summary>
        /// Fetches app settings by name. SettingsName is carried in StoresHeader.UserName, so for
        /// this route that field holds the setting name, not a user. A failure shows the
        /// ERRORFETCHREQUESTACALLBACK label.
        /// </summary>
        public async Task<AppSettingsDetails> GetAppSettings(User user,string SettingsName)
        {
            AppSettingsDetails appSettingsDetails = new AppSettingsDetails();
            appSettingsDetails.IsValid = false;
            var route = "/api/Mobile/GetAppSettings";
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = SettingsName,
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    appSettingsDetails.AppSettings = JsonConvert.DeserializeObject<List<AppSettingModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(appSettingsDetails, response, EnumResourceLabels.ERRORFETCHREQUESTACALLBACK.ToString());
            }
            catch (Exception e)
            {
                appSettingsDetails.IsValid = false;
                appSettingsDetails.Message = e.Message;
            }
            return appSettingsDetails;
        }
        /// <summary>
        /// Fetches today's near-time stats for storeId. RepDate is the device's local date from
        /// DateTime.Now in yyyyMMdd form (eight digits, no separators), so the day sent follows the
        /// phone's clock and time zone. As in GetSummaryDetails, the whole result object is
        /// replaced by the deserialized body.
        /// </summary>
        public async Task<TodaysStatsDetails> GetTodaysStatsDetails(User user, int storeId)
        {
            TodaysStatsDetails todaysStatsDetails = new TodaysStatsDetails();
            todaysStatsDetails.IsValid = false;

            var route = "/api/Mobile/NearTimeTodaysStats";
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = storeId,
                    LanguageId = user.DescLanguageId,
                    RepDate=DateTime.Now.ToString("yyyyMMdd")
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    todaysStatsDetails = JsonConvert.DeserializeObject<TodaysStatsDetails>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(todaysStatsDetails, response, EnumResourceLabels.ERRORFETCHINGSUMMARY.ToString());
            }
            catch (Exception e)
            {
                todaysStatsDetails.IsValid = false;
                todaysStatsDetails.Message = e.Message;
            }

            return todaysStatsDetails;
        }
        /// <summary>
        /// Records a page visit for MenuName. The response status isn't examined, and the User
        /// comes back unchanged unless the call throws, in which case only Message is set and
        /// IsValid is left as it was.
        /// </summary>
        public async Task<User> InsertPageVisit(User user, string MenuName, string ErrorMessage)
        {
            var route = "/api/Mobile/PageVisit";
            var fullURL = ServiceURL + route;


            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    MenuName = MenuName,
                    LanguageId = user.LanguageId
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                return user;
            }
            catch (Exception e)
            {
                user.Message = e.Message;
            }
            return user;
        }
        /// <summary>
        /// Fetches filter settings. The body is a list, and only its first element is returned.
        /// When the status fails, or the list is empty or null, the default FilterData receives the
        /// outcome from FillResponseDetails, with errorMessage used directly as the label name.
        /// </summary>
        public async Task<FilterData> GetFilterData(User user, string errorMessage)
        {
            var route = "/api/Mobile/ShowFilter";
            var fullURL = ServiceURL + route;
            StoresHeader storesHeader = new StoresHeader();
            List<FilterData> filterDataList=new List<FilterData>();
            FilterData filterData = new FilterData();
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                storesHeader.UserName = user.UserName;


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    filterDataList = JsonConvert.DeserializeObject<List<FilterData>>(response.Content.ReadAsStringAsync().Result);

                }
                // The null check covers a body of 'null', which DeserializeObject returns as null.
                if (filterDataList != null && filterDataList.Count>0)
                {
                    filterData = filterDataList[0];
                }
                FillResponseDetails(filterData, response, errorMessage);
            }
            catch (Exception e)
            {
                filterData.Message = e.Message;
            }
            return filterData;
        }
        /// <summary>
        /// Fetches the occupancy dashboard for storeId and zoneCode, with the language carried in
        /// DescLanguageId. The result object is replaced by the deserialized body.
        /// </summary>
        public async Task<OccupansiDetails> GetOccupansiDetails(User user, int storeId,string zoneCode)
        {
            OccupansiDetails occupansiDetails = new OccupansiDetails();
            occupansiDetails.IsValid = false;
            var route = "/api/Mobile/OccDashBoard_V1";
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = storeId,
                    ZoneCode = zoneCode,
                    DescLanguageId = user.DescLanguageId,
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    occupansiDetails = JsonConvert.DeserializeObject<OccupansiDetails>(response.Content.ReadAsStringAsync().Result);

                }


                // The fallback error text is a literal sentence passed as a label name, so
                // GetResourceValue returns it unchanged unless a resource has that exact name,
                // ignoring case.
                FillResponseDetails(occupansiDetails, response, "Please select a store");
            }
            catch (Exception e)
            {
                occupansiDetails.Message = e.Message;
            }

            return occupansiDetails;
        }
        /// <summary>
        /// Lists the zones of storeId, passed in a CommentsHeader with no language field set.
        /// </summary>
        public async Task<ZoneDetails> GetZoneDetails(User user, int storeId)
        {
            var route = "/api/Mobile/StoreZones";

            ZoneDetails Details = new ZoneDetails();
            Details.IsValid = false;
            var fullURL = ServiceURL + route;
            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                CommentsHeader commentsHeader = new CommentsHeader()
                {
                    UserName = user.UserName,
                    StoreId = storeId,
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, commentsHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details.Zones = JsonConvert.DeserializeObject<List<ZoneModel>>(response.Content.ReadAsStringAsync().Result);
                }


                // As in GetOccupansiDetails, the failure text is a literal English sentence that
                // GetResourceValue shows as written when no resource is named after it.
                FillResponseDetails(Details, response, "Select a zone for occupancy");
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;
        }

        /// <summary>
        /// Occupancy counterpart of GetHierarchyStores, with the same headers and result handling
        /// on a different route.
        /// </summary>
        public async Task<StoreDetails> GetHierarchyStoresOcc(User user, int storeId)
        {
            StoreDetails storeDetails = new StoreDetails();
            storeDetails.IsValid = false;

            var route = "/api/Mobile/HierarchyAPPStoresOcc_V1";
            var fullURL = ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    DescLanguageId = user.DescLanguageId,
                    StoreId = storeId
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    storeDetails.Stores = JsonConvert.DeserializeObject<List<StoreModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(storeDetails, response, EnumResourceLabels.ERRORFETCHINGSTORES.ToString());
            }
            catch (Exception e)
            {
                storeDetails.IsValid = false;
                storeDetails.Message = e.Message;
            }
            return storeDetails;
        }

        /// <summary>
        /// Occupancy counterpart of GetHierarchyUserStore. Unlike that method, it sends the
        /// language in DescLanguageId, as GetHierarchyStores does, not in LanguageId.
        /// </summary>
        public async Task<StoreDetails> GetHierarchyUserStoreOcc(User user, int storeId)
        {
            StoreDetails storeDetails = new StoreDetails();
            storeDetails.IsValid = false;

            var route = "/api/Mobile/GetHierarchyUserStoreOcc";


            var fullURL = ServiceURL + route;



            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    DescLanguageId = user.DescLanguageId,
                    StoreId = storeId
                };


                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    storeDetails.Stores = JsonConvert.DeserializeObject<List<StoreModel>>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(storeDetails, response, EnumResourceLabels.ERRORFETCHINGSTORES.ToString());
            }
            catch (Exception e)
            {
                storeDetails.IsValid = false;
                storeDetails.Message = e.Message;
            }
            return storeDetails;
        }

        /// <summary>
        /// Fetches the league table for StoreId as of yesterday. RepDate is DateTime.Now minus one
        /// day in yyyyMMdd form, so shortly after local midnight it names the day that has just
        /// ended. The whole result object is replaced by the deserialized body.
        /// </summary>
        public async Task<LeagueDetails> GetLeagueDetails(User user, int StoreId)
        {
            LeagueDetails Details = new LeagueDetails();
            Details.IsValid = false;
            var route = "/api/Mobile/LeagueTableDetails";
            var fullURL = ServiceURL + route;

            try
            {
                ServiceHeader serviceHeader = new ServiceHeader
                {
                    UniqueKey = user.SerialKey,
                    Token = user.Token
                };
                StoresHeader storesHeader = new StoresHeader()
                {
                    UserName = user.UserName,
                    StoreId = StoreId,
                    LanguageId = user.LanguageId,
                    RepDate = DateTime.Now.AddDays(-1).ToString("yyyyMMdd")
                };

                HttpResponseMessage response = await httpClient.HttpClientRequest(serviceHeader, storesHeader, fullURL, HttpMethod.Post);
                if (response.IsSuccessStatusCode)
                {
                    Details = JsonConvert.DeserializeObject<LeagueDetails>(response.Content.ReadAsStringAsync().Result);
                }
                FillResponseDetails(Details, response, EnumResourceLabels.ERRORFETCHINGLEAGUE.ToString());
            }
            catch (Exception e)
            {
                Details.IsValid = false;
                Details.Message = e.Message;
            }


            return Details;

        }
        /// <summary>
        /// Lists the supported languages before login. It posts with no body or headers and, like
        /// GetInitialResources, sets fixed English messages itself instead of calling
        /// FillResponseDetails.
        /// </summary>
        public async Task<LaunchAppLanguageCodeDetails> GetInitialLanguage()
        {

            string Message = "Not able to retrieve resource details.";
            var route = "/api/Serial/GetSupportedLanguage";

            var fullURL = this.ServiceURL + route;

            var langDetails = new LaunchAppLanguageCodeDetails();

            try
            {
                HttpResponseMessage response = await httpClient.HttpClientRequest(fullURL, HttpMethod.Post);

                if (response.IsSuccessStatusCode)
                {
                    langDetails.Message = "Resources retrieved successfully";
                    langDetails.Languages = JsonConvert.DeserializeObject<List<LaunchAppLanguageCode>>(response.Content.ReadAsStringAsync().Result);
                    langDetails.IsValid = true;
                }
                else
                {
                    langDetails.Message = Message;
                }
            }
            catch (Exception e)
            {
                langDetails.IsValid = false;
                langDetails.Message = e.Message;
            }
            return langDetails;
        }
    }
}
