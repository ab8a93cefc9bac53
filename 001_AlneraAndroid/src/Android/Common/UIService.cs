/*
 * Wraps a remote data service so Android screens can call it synchronously, with a connectivity
 * check in front of each call. Most methods ask the connectivity checker whether the host is
 * reachable. If it is, they block on the service's task. If not, they return a new result object
 * marked invalid and offline, carrying a fixed message. ValidateObject turns those result flags
 * into alerts and the shared session flag. NavigateToLandingPage ties the parts together: it
 * fetches the menus, validates them, picks a menu, logs the visit and then starts the matching
 * activity, opens an email or opens a browser.
 */
using System;
using System.Linq;
using ALNERA.Services;
using ALNERA.Services.Common;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace ALNERA.Android.Common
{
    /// <summary>
    /// UI service.
    /// </summary>
    public class UIService : IUIService
    {
        /// <summary>
        /// The ALNERA service.
        /// </summary>
        private IIPSOSService alneraService;
        /// <summary>
        /// The internet availability.
        /// </summary>
        private IInternetAvailability internetAvailability;
        /// <summary>
        /// Network error message
        /// </summary>
        private const string InternetMsg = "No internet connection available!";
        private Intent splashIntent;
        /// <summary>
        /// Initializes a new instance of the <see cref="ALNERA.Android.Common.UIService"/> class.
        /// </summary>
        public UIService()
        {
            // The service and the connectivity checker are created here rather than passed in.
            // Each UIService instance therefore owns its own pair, and every method below does its
            // remote work through these two fields.
            this.alneraService = new ALNERAService();
            this.internetAvailability = new InternetAvailability();
        }

        /// <summary>
        /// Authenticates the serial key.
        /// </summary>
        /// <returns>The serial key.</returns>
        /// <param name="serialKey">Serial key.</param>
        public SerialKey AuthenticateSerialKey(string serialKey)
        {
            // Most methods below follow this pattern. The host is checked first, and the service
            // is called only when the host answers. Otherwise no request is made, and a new result
            // is returned with IsValid and IsNetworkAvailable set to false and Message set to the
            // offline text. ValidateObject later shows that text as an alert.
            if (this.internetAvailability.IsHostReachable())
            {
                // Reading Result blocks the calling thread until the service task finishes. If the
                // task faults, the exception arrives wrapped in an AggregateException, and this
                // method does not catch it.
                return this.alneraService.AuthenticateSerialKey(serialKey).Result;
            }
            else
            {
                var model = new SerialKey();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// Authenticates the user.
        /// </summary>
        /// <returns>The user.</returns>
        /// <param name="user">User.</param>
        public User AuthenticateUser(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.AuthenticateUser(user).Result;
            }
            else
            {
                var model = new User();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// Logout is refused when offline. The service is not contacted, and the caller gets a new
        /// invalid User with the offline message, not the user that was passed in.
        /// </summary>
        public User Logout(User user)
        {
			if (this.internetAvailability.IsHostReachable())
			{
				return this.alneraService.Logout(user).Result;
			}
			else
			{
				var model = new User();
				model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
				return model;
			}
        }
        /// <summary>
        /// Calls the API sample.
        /// </summary>
        public string CheckSampleAPI()
        {
            return "SampleAPI";
        }

        /// <summary>
        /// The user is forwarded unchanged. The offline result has the same StoreDetails shape used
        /// by the hierarchy and update methods below, so callers can check all of them the same
        /// way.
        /// </summary>
        public StoreDetails GetPreferableStores(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetPreferableStores(user).Result;
            }
            else
            {
                var model = new StoreDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// This returns a User object rather than a measures result. The offline fallback is a new
        /// User with only the validity, network and message fields set.
        /// </summary>
        public User GetPreferredSelectedMeasure(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetPreferredSelectedMeasure(user).Result;
            }
            else
            {
                var model = new User();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// measureId is forwarded together with the user and is not checked here. When offline,
        /// nothing is sent and a flagged PreferenceMeasure comes back instead.
        /// </summary>
        public PreferenceMeasure AddPreferredSelectedMeasure(User user,int measureId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.AddPreferredSelectedMeasure(user,measureId).Result;
            }
            else
            {
                var model = new PreferenceMeasure();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// storeId is passed through as given, both here and in GetHierarchyUserStore below. The
        /// two methods differ only in which service call they make.
        /// </summary>
        public StoreDetails GetHierarchyStores(User user, int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetHierarchyStores(user, storeId).Result;
            }
            else
            {
                var model = new StoreDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public StoreDetails GetHierarchyUserStore(User user, int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetHierarchyUserStore(user, storeId).Result;
            }
            else
            {
                var model = new StoreDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// The user is forwarded unchanged; an offline call yields a ResourceDetails carrying only
        /// the three flag fields.
        /// </summary>
        public ResourceDetails GetResource(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetResource(user).Result;
            }
            else
            {
                var model = new ResourceDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// This resource lookup takes only a language code, with no User, so it can run without a
        /// User object. It still falls back to the offline model when the host is unreachable.
        /// </summary>
        public ResourceDetails GetInitialResources(int LanguageCode)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetInitialResources(LanguageCode).Result;
            }
            else
            {
                var model = new ResourceDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// Get Menus to show in side-menu
        /// </summary>
        public MenuDetails GetMenus(User user)
        {
            // NavigateToLandingPage calls this to choose the start page. An offline result here
            // therefore leads to the offline alert there, and no activity is started.
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetMenus(user).Result;
            }
            else
            {
                var model = new MenuDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public StatusDetails GetWeekToDateStats(User user, int StoreId)
        {
            // The StatusDetails created here is always replaced by one of the two branches. What
            // is returned is either the service's result or the offline model.
            var statDetails = new StatusDetails();
            if (this.internetAvailability.IsHostReachable())
            {
                statDetails = this.alneraService.GetWeekToDateStats(user, StoreId).Result;
            }
            else
            {
                var model = new StatusDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                statDetails = model;
            }
            return statDetails;
        }

        public StatusDetails GetMonthToDateStats(User user, int StoreId)
        {
            // As in GetWeekToDateStats, the initial object is always overwritten before the
            // return.
            var statDetails = new StatusDetails();
            if (this.internetAvailability.IsHostReachable())
            {
                statDetails = this.alneraService.GetMonthToDateStats(user, StoreId).Result;
            }
            else
            {
                var model = new StatusDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                statDetails = model;
            }
            return statDetails;
        }

        public StatusDetails GetYesterdaysStatus(User user,int StoreId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetYesterdaysStatus(user, StoreId).Result;
            }
            else
            {
                var model = new StatusDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// This takes the same arguments as GetYesterdaysStatus and differs only in the service
        /// method it calls.
        /// </summary>
        public StatusDetails GetYesterdaysStatusWIC(User user, int StoreId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetYesterdaysStatusWIC(user, StoreId).Result;
            }
            else
            {
                var model = new StatusDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// dayOffset is forwarded unchanged alongside the user; this method does not check or limit
        /// it.
        /// </summary>
        public OutlookForTodayDetails GetOutlookForToday(User user,int dayOffset)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetOutlookForToday(user,dayOffset).Result;
            }
            else
            {
                var model = new OutlookForTodayDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public SummaryDetails GetSummaryDetails(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetSummaryDetails(user).Result;
            }
            else
            {
                var model = new SummaryDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// Offline, the preferred store is not changed on the server; the caller receives a flagged
        /// StoreDetails instead of an updated list.
        /// </summary>
        public StoreDetails UpdatePreferableStore(User user,int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.UpdatePreferableStore(user, storeId).Result;
            }
            else
            {
                var model = new StoreDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// Unlike the methods around it, this makes no connectivity check. The service call always
        /// runs, and the thread blocks on its result.
        /// </summary>
        public StoreModel CheckPreferableStoreStorage(User user)
        {
            return this.alneraService.CheckPreferableStoreStorage(user).Result;
        }

        /// <summary>
        /// This is a synchronous lookup with no connectivity check. ValidateObject uses it to get
        /// the text shown when a session expires.
        /// </summary>
        public string GetResourceValue(string resourceName)
        {
            return this.alneraService.GetResourceValue(resourceName);
        }

        public CommentDetails GetDiaryComments(User user, int categoryId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetDiaryComments(user, categoryId).Result;
            }
            else
            {
                var model = new CommentDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public CategoryDetails GetDiaryCategories(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetDiaryCategories(user).Result;
            }
            else
            {
                var model = new CategoryDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// The Details argument is only forwarded to the service. The offline result is a new
        /// DiaryDetails, so the caller's input is not echoed back.
        /// </summary>
        public DiaryDetails SaveDiaryNotes(User user,DiaryDetails Details)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.SaveDiaryNotes(user, Details).Result;
            }
            else
            {
                var model = new DiaryDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }


        /// <summary>
        /// Ids is passed as one string. It is not split or checked here, and its format is left to
        /// the service.
        /// </summary>
        public User SaveMeasures(User user,string Ids)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.SaveMeasures(user,Ids).Result;
            }
            else
            {
                var model = new User();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// save / delete menu data to corresponding to userid
        /// </summary>
        public User SaveMenus(User user, string Ids)
        {
            // As in SaveMeasures, the Ids string goes to the service untouched, and an offline
            // call returns a flagged User.
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.SaveMenus(user, Ids).Result;
            }
            else
            {
                var model = new User();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// To set preference for outlook for today 
        /// </summary>
        public User SaveOutlookForTodayPreference(User user, string sPreference)
        {
            // sPreference is forwarded as given; offline, the preference is not saved and a
            // flagged User is returned.
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.SaveOutlookForTodayPreference(user, sPreference).Result;
            }
            else
            {
                var model = new User();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// To get preference for outlook for today 
        /// </summary>
        public OutlookForTodayDetails GetOutlookForTodayPreference(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetOutlookForTodayPreference(user).Result;
            }
            else
            {
                var model = new OutlookForTodayDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public MeasuresDetails GetMeasures(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetMeasures(user).Result;
            }
            else
            {
                var model = new MeasuresDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }
        /// <summary>
        /// The user is forwarded unchanged; an offline call returns a flagged WhatIfImageDetails.
        /// </summary>
        public WhatIfImageDetails GetWhatIfImages(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetWhatIfImages(user).Result;
            }
            else
            {
                var model = new WhatIfImageDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public bool ValidateObject(ServiceDetails model, Activity activity)
        {
			// Only invalid results cause side effects. A valid model skips both branches, and the
			// method returns true without any alert.
			if (!model.IsValid)
            {
                // An invalid token clears App.SessionValid whether or not an activity was given;
                // only the alert depends on the activity. The offline models built in this class
                // set IsValid and IsNetworkAvailable but leave IsValidToken at the model's own
                // default, and that default decides which branch they take.
                if (!model.IsValidToken)
                {
                    //ForceLogout
                    App.SessionValid = false;
                    if(null != activity)
                    {
						// The alert text is looked up through GetResourceValue by the name of the
						// lblsessionexpire label. It is not taken from the model's Message.
						new AlertService().ShowAlertForSessionExpire(GetResourceValue(ALNERAService.EnumResourceLabels.lblsessionexpire.ToString()), activity);
                    }
                }
                else if(null != activity)
                { 
                    // Any other failure, including the offline case, shows the model's own
                    // Message. This is where the offline text set by the wrapper methods reaches
                    // the user.
                    new AlertService().ShowAlert(model.Message, activity);
                }
            }
            // Callers use the return value to stop early: NavigateToLandingPage continues only
            // when this is true.
            return model.IsValid;
		}

        private void HandleSessionExpire()
        {
            
        }

        public void NavigateToLandingPage(Context context,Activity activity=null, string menuTitle="")
        {
            // All steps run inside one try block. An exception from fetching menus, choosing a
            // page or starting an activity is caught below. It is shown as an alert only when an
            // activity was passed; otherwise it is dropped without notice.
            try
            {
                string defaultMenuName = string.Empty;
                MenuDetails menuDetails = new MenuDetails();
                // Menus are fetched for the user stored in AppSession, so that user must be set
                // before this method is called.
                menuDetails = GetMenus(ALNERA.Services.AppSession.User);

                // When validation fails, nothing after this runs: no page visit is logged and no
                // activity starts.
                if (ValidateObject(menuDetails, activity))
                {
                    App.AppMenuDetails = menuDetails;

                    // Disabled menus are removed before any choice is made, so the indexes and
                    // lookups below see only enabled entries.
                    menuDetails.Menus = menuDetails.Menus.Where(arg => arg.IsEnabled).ToList();
                    // The callback entry is skipped as a default because selecting it sends an
                    // email instead of opening a page. For example, enabled menus
                    // [REQUESTACALLBACK, SUMMARY] give SUMMARY, and [OUTLOOKFORTODAY, SUMMARY]
                    // give OUTLOOKFORTODAY.
                    defaultMenuName = menuDetails.Menus[0].MenuName == "REQUESTACALLBACK" ? menuDetails.Menus[1].MenuName : menuDetails.Menus[0].MenuName;

                    if (string.IsNullOrEmpty(menuTitle))
                    {
                        menuTitle = defaultMenuName;
                    }
                    else
                    {
                        // A non-empty menuTitle is treated as a MenuValue and mapped to its
                        // MenuName. For example, if an enabled menu has MenuValue "X" and MenuName
                        // "SUMMARY", passing "X" opens the summary page. If no enabled menu
                        // matches, menuTitle becomes null.
                        menuTitle = menuDetails.Menus.Where(x => x.MenuValue == menuTitle).Select(x => x.MenuName).FirstOrDefault();
                    }
					
                // The reverse lookup stores the chosen menu's MenuValue in App.SelectedMenuValue.
                // The stored value is null when menuTitle is null or matches no enabled menu.
                App.SelectedMenuValue = menuDetails.Menus.Where(x => x.MenuName == menuTitle).Select(x => x.MenuValue).FirstOrDefault();
                // The visit is recorded before any page starts. When offline, InsertPageVisit
                // returns null without contacting the service, and its result is not used here.
                InsertPageVisit(ALNERA.Services.AppSession.User, menuTitle, "");
                global::Android.Content.Intent intent = null;
                

                    // A C# switch on a null string matches no case label, so a null menuTitle
                    // takes the default branch.
                    switch (menuTitle)
                {
						case "OUTLOOKFORTODAY":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.OutlookforTodayActivity));
							// ClearTask together with NewTask empties the current task, so the new
							// activity becomes its only entry and Back does not return to earlier
							// pages. NewTask also allows starting from a context that is not an
							// Activity. Every page case below uses the same flags.
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "YESTERDAYSSTATS":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.YesterdaystatActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "WEEKTODATESTATS":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.WeektodaystatActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "MONTHTODATESTATS":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.MonthtodatestatActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
                  
						case "WHATIFCALCULATOR":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.WhafifcalculatorActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "ACHIEVEMENTS":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.AchievementsActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
                        case "MESSAGEHISTORY":
                            intent = new global::Android.Content.Intent(context, typeof(Android.Activities.MessageHistoryActivity));
                            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            context.StartActivity(intent);
                        break;
						case "REQUESTACALLBACK":
							// This opens an email composer instead of a page, so no activity of
							// this app is started for this menu.
							SendRequestCallbackEmail(context);
						break;
						case "ADDADIARYCOMMENT":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.AddDiaryActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "SUMMARY":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.SummaryActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "PREFERENCES":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.PreferenceActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "LINKTOFUSIONHUB":
							// This hands an address to an external app instead of opening a page
							// inside this app.
							RedirectToFusionHubURL(context);
						break;
						case "TODAYSSTATS":
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.TodaysStatsActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "OCCUPANSIAPP":
                            intent = new global::Android.Content.Intent(context, typeof(Android.Activities.OccupancyDashBoardActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						case "LEAGUETABLE":
							intent = new global::Android.Content.Intent(context, typeof(LeagueTableActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
						break;
						// Any name not listed here, including a null menuTitle, lands in this
						// branch and opens the yesterday's stats page.
						default:
							intent = new global::Android.Content.Intent(context, typeof(Android.Activities.YesterdaystatActivity));
							intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
							context.StartActivity(intent);
                        break;
                }
            }

            }
            catch (Exception ex)
            {
                if (null != activity)
                { 
                    // The raw exception message becomes the alert text; no localized label is used
                    // here.
                    new AlertService().ShowAlert(ex.Message, activity);
                }
            }

        }
		
		private void SendRequestCallbackEmail(Context context)
        {
			// Only the preferred name whose ShowOrder is 1 is used as the store name. When none
			// has that order, the store part of the body is empty.
			var firstPreferredName = ALNERA.Services.AppSession.PreferredNames.Names.Where(arg => arg.ShowOrder == 1).FirstOrDefault();
            string storeName = firstPreferredName != null ? firstPreferredName.Name : string.Empty;
            // Callback details are read from AppSession, not fetched from the service, so they
            // must already be stored there. When they are null, the address, subject and client
            // all become empty strings.
            ALNERA.Services.RequestCallBack requestCallback = ALNERA.Services.AppSession.RequestCallback;

            Intent emailIntent = new Intent(global::Android.Content.Intent.ActionSend);
            emailIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
            // ExtraEmail expects an array of recipients, so the single address is wrapped in a
            // one-element array.
            string[] email = { requestCallback != null ? requestCallback.Email : string.Empty };
            emailIntent.PutExtra(global::Android.Content.Intent.ExtraEmail, email);
            emailIntent.PutExtra(global::Android.Content.Intent.ExtraSubject, requestCallback != null ? requestCallback.Subject : string.Empty);
            // The body joins client, user name and store name with " - ". For example, client
            // "C1", user "u1" and store "S5" give "C1 - u1 - S5".
            emailIntent.PutExtra(global::Android.Content.Intent.ExtraText, string.Format("{0} - {1} - {2}", requestCallback != null ? requestCallback.Client : string.Empty, ALNERA.Services.AppSession.User.UserName, storeName));
            // The message/rfc822 type limits the apps offered for this intent to those that handle
            // email messages.
            emailIntent.SetType("message/rfc822");

            // If no installed app can take the intent, the exception thrown here propagates to the
            // catch block in NavigateToLandingPage.
            context.StartActivity(emailIntent);
			
		}
		
		private void RedirectToFusionHubURL(Context context)
        {
            // The serial key becomes the first label of the host name in a plain http address, so
            // the link changes whenever App.SerialKey changes.
            var uri = global::Android.Net.Uri.Parse("http://"+App.SerialKey+".retail-portal.example");
			// ActionView with an http URI hands the address to whichever app handles web links,
			// usually a browser.
			var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
			context.StartActivity(intent);
		}

        /// <summary>
        /// StoreId is forwarded with the user. NavigateToLandingPage does not call this;
        /// SendRequestCallbackEmail reads preferred names from AppSession instead.
        /// </summary>
        public PreferenceNames GetPreferredNames(User user, int StoreId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetPreferredNames(user, StoreId).Result;
            }
            else
            {
                var model = new PreferenceNames();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        /// <summary>
        /// SendRequestCallbackEmail reads the callback data from AppSession, not from this method's
        /// result.
        /// </summary>
        public RequestCallBack GetRequestCallBackData(User user)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetRequestCallBackData(user).Result;
            }
            else
            {
                var model = new RequestCallBack();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public AppSettingsDetails GetAppSettings(User user, string SettingsName)
        {
            // The new object is always replaced by one of the branches, so the result is either
            // the service's settings or the offline model.
            var appSettings = new AppSettingsDetails();
            if (this.internetAvailability.IsHostReachable())
            {
                appSettings = this.alneraService.GetAppSettings(user,SettingsName).Result;
            }
            else
            {
                var model = new AppSettingsDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                appSettings = model;
            }
            return appSettings;
        }

        public AppInfo CheckForceUpdate(string versionNo, string platform)
        {
            var mandatoryUpdate = new AppInfo();
            if (this.internetAvailability.IsHostReachable())
            {
               // Online, the service result is returned directly. versionNo and platform are
               // passed through without any check here.
               return mandatoryUpdate = this.alneraService.CheckForceUpdate(versionNo, platform).Result;
            }
            else
            {
                var model = new AppInfo();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public TodaysStatsDetails GetTodaysStatsDetails(User user, int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                // storeId is forwarded unchanged; offline, the caller gets a TodaysStatsDetails
                // with only the flag fields set.
                return this.alneraService.GetTodaysStatsDetails(user, storeId).Result;
            }
            else
            {
                var model = new TodaysStatsDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }


        }


        public User InsertPageVisit(User user, string MenuName, string ErrorMessage)
        {
            // Unlike most methods here, this returns null rather than a flagged model when
            // offline. Callers must check for null before reading the result.
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.InsertPageVisit(user, MenuName, ErrorMessage).Result;
            }
            else
            {
                return null;
            }
        }
        public FilterData GetFilterData(User user, string ErrorMessage)
        {
            // Like InsertPageVisit, this returns null when offline, so passing its result to
            // ValidateObject without a null check would fail on model.IsValid.
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetFilterData(user, ErrorMessage).Result;
            }
            else
            {
                return null;
            }
        }
        public ALNERA.Services.OccupansiDetails GetOccupansiDetails(User user, int storeId, string zoneCode)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                // zoneCode is forwarded with storeId and is not checked here. Offline, a flagged
                // OccupansiDetails is returned instead.
                return this.alneraService.GetOccupansiDetails(user, storeId, zoneCode).Result;
            }
            else
            {
                var model = new OccupansiDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public ZoneDetails GetZoneDetails(User user, int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetZoneDetails(user, storeId).Result;
            }
            else
            {
                var model = new ZoneDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public StoreDetails GetHierarchyStoresOcc(User user, int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                // This and GetHierarchyUserStoreOcc mirror the two hierarchy methods above but
                // call separate service methods.
                return this.alneraService.GetHierarchyStoresOcc(user, storeId).Result;
            }
            else
            {
                var model = new StoreDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public StoreDetails GetHierarchyUserStoreOcc(User user, int storeId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                return this.alneraService.GetHierarchyUserStoreOcc(user, storeId).Result;
            }
            else
            {
                var model = new StoreDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public LeagueDetails GetLeagueDetails(User user, int StoreId)
        {
            if (this.internetAvailability.IsHostReachable())
            {
                // StoreId is forwarded as given; an offline call returns a flagged LeagueDetails.
                return this.alneraService.GetLeagueDetails(user, StoreId).Result;
            }
            else
            {
                var model = new LeagueDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }

        public LaunchAppLanguageCodeDetails GetInitialLanguage()
        {
            if (this.internetAvailability.IsHostReachable())
            {
                // This takes no user or arguments at all, so it depends only on the host being
                // reachable.
                return this.alneraService.GetInitialLanguage().Result;
            }
            else
            {
                var model = new LaunchAppLanguageCodeDetails();
                model.IsValid = false;
                model.IsNetworkAvailable = false;
                model.Message = UIService.InternetMsg;
                return model;
            }
        }
    }
}
