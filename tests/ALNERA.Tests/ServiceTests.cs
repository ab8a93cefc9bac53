/*
 * Calls each ALNERAService method the app uses, through the shared in-process replacement server,
 * and checks the answers against the data file the server reads or saves. Every test in the
 * collection shares one server and one data file. For that reason, tests that change menus,
 * measures, the preferred store or the outlook preference write the original values back before
 * they end. Calls whose figures include today's hours go through SameHour, which repeats a call
 * that spans an hour change. Later tests cover error texts, an ended token and an unreachable
 * server, and the last few exercise client helpers that need no server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using ALNERA.Services;
using Xunit;
using Srv = AlneraServer;

namespace ALNERA.Tests
{
    /// <summary>Each job of the client library, through ALNERAService as the app calls it, against the replacement server.</summary>
    [Collection(ServerCollection.Name)]
    public class ServiceTests
    {
        /// <summary>
        /// Used where the server writes numbers in invariant form, e.g. a dot as the decimal mark.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly ServerFixture server;
        readonly ALNERAService service = new ALNERAService();
        /// <summary>
        /// xUnit makes a new instance for every test, so this holds the file as it was when that
        /// test started. Later saves need server.SavedData().
        /// </summary>
        readonly Srv.Data data;

        public ServiceTests(ServerFixture server)
        {
            this.server = server;
            data = server.SavedData();
        }

        /// <summary>Calls again when the hour turned during the call (today's figures grow by the hour).</summary>
        static T SameHour<T>(Func<T> call)
        {
            // For example, a call started at 13:59:59 that ends at 14:00:01 is made again, so its
            // result and the hour list the test builds afterwards both use hour 14.
            int hour = DateTime.Now.Hour;
            T result = call();
            return DateTime.Now.Hour == hour ? result : call();
        }

        [Fact]
        public void CompanyIdIsChecked()
        {
            // A lower-case company id must pass, so the check ignores case.
            Assert.True(service.AuthenticateSerialKey(ServerFixture.Company.ToLowerInvariant()).Result.IsValid);
        }

        [Fact]
        public void LoginGivesTokenAndLanguage()
        {
            var manager = server.ServiceLogin("manager");
            var leeds = server.ServiceLogin("leeds");
            Assert.Equal(32, manager.Token.Length);
            // Each login gets its own token, even for different users of the same company.
            Assert.NotEqual(manager.Token, leeds.Token);
            Assert.Equal(data.Users.First(u => u.Name == "leeds").Language, leeds.LanguageId);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var user = service.Logout(server.ServiceLogin("manager")).Result;
            Assert.True(user.IsValid);
            Assert.Equal(service.GetResourceValue("LOGGEDOUTSUCCESSFULLY"), user.Message);
        }

        [Fact]
        public void LanguagesAndLabelsLoad()
        {
            var languages = service.GetInitialLanguage().Result;
            Assert.Equal(new[] { "English", "Français" }, languages.Languages.Select(l => l.DisplayName));
            var french = service.GetInitialResources(2).Result;
            // Initial resources hold only the asked language's labels, while GetResource after
            // login returns every language's labels at once.
            Assert.True(french.Resources.All(r => r.languageID == "2"));
            Assert.Equal(data.Labels["2"].Count, french.Resources.Count);
            var all = service.GetResource(server.ServiceLogin("manager")).Result;
            Assert.Equal(data.Labels.Sum(l => l.Value.Count), all.Resources.Count);

            // AppSession is static, so these values stay set for any test that runs after this one
            // in the process.
            AppSession.ResourceDetail = all;
            AppSession.SelectedLanguageID = "2";
            // The key "SessionExpired" must find the label stored as SESSIONEXPIRED, so the lookup
            // ignores case.
            Assert.Equal(server.Label("SESSIONEXPIRED", "2"), service.GetResourceValue("SessionExpired"));
            // every label key of the code has a text in both languages
            foreach (var key in Enum.GetNames(typeof(ALNERAService.EnumResourceLabels)))
                foreach (var lang in new[] { "1", "2" })
                    Assert.True(all.Resources.Any(r => r.languageID == lang && string.Equals(r.resourceName, key, StringComparison.OrdinalIgnoreCase)), key + " in " + lang);
        }

        [Fact]
        public void MenusAreReadSavedAndReadBack()
        {
            var user = server.ServiceLogin("north");
            string saved = data.Users.First(u => u.Name == "north").Menus;
            var menus = service.GetMenus(user).Result.Menus;
            // Menus are saved as "id:1" for enabled and "id:0" for disabled, comma-separated, e.g.
            // "12:1,1:0,2:1".
            Assert.Equal(saved, string.Join(",", menus.Select(m => m.MenuID + (m.IsEnabled ? ":1" : ":0"))));
            Assert.Equal(server.Label("WEEKTODATESTATS"), menus.First(m => m.MenuName == "WEEKTODATESTATS").MenuValue);
            Assert.Equal(data.Menus.Count, menus.Count);

            Assert.True(service.SaveMenus(user, "12:1,1:0,2:1").Result.IsValid);
            menus = service.GetMenus(user).Result.Menus;
            // The saved ids lead in the given order, and the list still holds every menu (see the
            // count above).
            Assert.Equal(new[] { 12, 1, 2 }, menus.Take(3).Select(m => m.MenuID));
            Assert.False(menus[1].IsEnabled);
            // An id that is not a menu makes the whole save fail.
            Assert.False(service.SaveMenus(user, "99:1").Result.IsValid);
            // Puts back the user's saved string so that other tests see the file's menus.
            Assert.True(service.SaveMenus(user, saved).Result.IsValid);
        }

        [Fact]
        public void MeasuresAreReadSavedAndReadBack()
        {
            var user = server.ServiceLogin("north");
            var owner = data.Users.First(u => u.Name == "north");
            var measures = service.GetMeasures(user).Result.Measures;
            Assert.Equal(owner.Measures, string.Join(",", measures.Select(m => m.MeasureId)));
            Assert.Equal(server.Label("TRAFFIC"), measures.First(m => m.MeasureId == 1).MeasureText);

            Assert.True(service.SaveMeasures(user, "3,1").Result.IsValid);
            // The named ids lead, and the user's remaining measures follow after them.
            Assert.Equal(new[] { 3, 1, 4, 5, 2 }, service.GetMeasures(user).Result.Measures.Select(m => m.MeasureId));
            Assert.Equal(2, service.AddPreferredSelectedMeasure(user, 2).Result.PreferencesValue);
            Assert.Equal(2, service.GetPreferredSelectedMeasure(user).Result.PreferredSelectedMeasure);
            // A list naming the same id twice is refused.
            Assert.False(service.SaveMeasures(user, "3,3").Result.IsValid);

            // Restores the measure order and preferred count taken from the data file.
            service.SaveMeasures(user, owner.Measures).Wait();
            service.AddPreferredSelectedMeasure(user, owner.MeasureCount).Wait();
        }

        [Fact]
        public void HierarchyIsFilteredByUserAndNode()
        {
            var manager = server.ServiceLogin("manager");
            // Node 0 means the whole tree: every node, in the file's order.
            Assert.Equal(data.Nodes.Select(n => n.Id), service.GetHierarchyStores(manager, 0).Result.Stores.Select(s => s.hierarchyID));
            var north = service.GetHierarchyStores(manager, 2).Result.Stores;
            // Asking for region 2 gives an "all stores" row with id 0 first, then the region, then
            // its stores 11 and 12.
            Assert.Equal(new[] { 0, 2, 11, 12 }, north.Select(s => s.hierarchyID));
            Assert.Equal((data.Labels["1"]["AllStore"], 3, "Store"), (north[0].hierarchyName, north[0].levelID, north[0].labelText));
            // The chain runs from the top node down to store 13, one row per level.
            var chain = service.GetHierarchyUserStore(manager, 13).Result.Stores;
            Assert.Equal(new[] { 1, 3, 13 }, chain.Select(s => s.hierarchyID));
            Assert.Equal(new[] { "Group", "Region", "Store" }, chain.Select(s => s.labelText));
            Assert.Equal(6, chain[2].levelOrderID);
            Assert.Equal(new[] { 11, 12, 13, 14 }, service.GetPreferableStores(manager).Result.Stores.Select(s => s.hierarchyID));

            var leeds = server.ServiceLogin("leeds");
            // A store-level user gets only their own store, whichever node is asked for.
            Assert.Equal(new[] { 11 }, service.GetHierarchyStores(leeds, 1).Result.Stores.Select(s => s.hierarchyID));
            Assert.Equal(new[] { 11 }, service.GetHierarchyUserStore(leeds, 0).Result.Stores.Select(s => s.hierarchyID));
        }

        [Fact]
        public void PreferredStoreIsSavedAndChecked()
        {
            // A user with no preferred store gets null rather than an empty row.
            Assert.Null(service.CheckPreferableStoreStorage(server.ServiceLogin("north")).Result);
            var manager = server.ServiceLogin("manager");
            Assert.Equal(12, service.CheckPreferableStoreStorage(manager).Result.hierarchyID);
            Assert.True(service.UpdatePreferableStore(manager, 14).Result.IsValid);
            Assert.Equal(14, service.CheckPreferableStoreStorage(manager).Result.hierarchyID);
            // Node 2 is a region, not a store, so it cannot be the preferred store.
            Assert.False(service.UpdatePreferableStore(manager, 2).Result.IsValid);
            // Restores the manager's preferred store from the data file (12).
            Assert.True(service.UpdatePreferableStore(manager, 12).Result.IsValid);
            // Store 12 lies outside this user's reach, so the update is refused.
            Assert.False(service.UpdatePreferableStore(server.ServiceLogin("leeds"), 12).Result.IsValid);
        }

        [Fact]
        public void StatsOfEachPeriodMatchTheData()
        {
            var user = server.ServiceLogin("north");
            string order = data.Users.First(u => u.Name == "north").Measures;
            // Each key lists the period names one call returns, in the order the rows come back.
            var routes = new Dictionary<string, Func<StatusDetails>>
            {
                { "yesterday,lastWeek,sameDayLastWeek", () => service.GetYesterdaysStatus(user, 12).Result },
                { "Last7Days,Last28Days,WeekToDate", () => service.GetWeekToDateStats(user, 2).Result },
                { "Today,MTDLW", () => service.GetMonthToDateStats(user, 11).Result }
            };
            foreach (var route in routes)
            {
                // Today and week-to-date figures grow by the hour, so the call must not straddle
                // an hour change.
                var list = SameHour(() => route.Value().StatusList);
                // Distinct keeps first-seen order, so the rows must be grouped by period in the
                // key's order.
                Assert.Equal(route.Key, string.Join(",", list.Select(s => s.name).Distinct()));
                foreach (var period in list.GroupBy(s => s.name))
                {
                    // Within each period the rows follow the user's own measure order.
                    Assert.Equal(order, string.Join(",", period.Select(s => s.measureid)));
                    var (from, to) = Srv.Server.Period(period.Key);
                    foreach (var s in period)
                    {
                        Assert.Equal(from.ToString("yyyy-MM-dd"), s.sdate);
                        Assert.Equal(to.ToString("yyyy-MM-dd"), s.edate);
                        // Each row is checked against the sum for its own storeid and period,
                        // formatted by its measuretype.
                        Assert.Equal(Srv.Server.Value(s.measuretype, data.Sum(s.storeid, from, to)), s.measurevalue);
                    }
                }
            }
            var wic = service.GetYesterdaysStatusWIC(user, 2).Result.StatusList;
            var yesterday = data.Sum(2, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            // The WIC call always answers measures 1, 2 and 3, whatever the user's order is.
            Assert.Equal(new[] { 1, 2, 3 }, wic.Select(s => s.measureid));
            Assert.Equal(Srv.Server.Value("ConversionRate", yesterday), wic[1].measurevalue);
            // Store 13 is outside this user's part of the tree, so the call is refused.
            Assert.False(service.GetYesterdaysStatus(user, 13).Result.IsValid);
        }

        [Fact]
        public void TodaysStatsGiveTheHoursSoFar()
        {
            var stats = SameHour(() => service.GetTodaysStatsDetails(server.ServiceLogin("manager"), 11).Result);
            var hours = Enumerable.Range(data.Figures.Open, data.Figures.Hours.Count).Where(h => h < DateTime.Now.Hour).ToList();
            // One row per hour that has ended, in hour order, with traffic written in invariant
            // form.
            Assert.Equal(hours.Select(h => data.Sum(11, DateTime.Today, DateTime.Today, x => x == h).Traffic.ToString(Inv)), stats.nearTimeMeasure.Select(m => m.traffic));
            Assert.Equal(hours.Count, stats.nearTimeHeader[0].hasRows);
            Assert.Equal(data.Sum(11, DateTime.Today, DateTime.Today).Traffic.ToString(Inv), stats.nearTimeHeader[0].value);
        }

        [Fact]
        public void OutlookComesFromTheSameWeekdayInPastWeeks()
        {
            var user = server.ServiceLogin("manager");
            // The outlook calls read the store from the user object, not from an argument.
            user.StoreId = 3;
            var choices = service.GetOutlookForTodayPreference(user).Result.Preferences;
            Assert.Equal("FOURWEEKS", choices.Single(c => c.IsDefault == 1).Name);
            Assert.True(service.SaveOutlookForTodayPreference(user, "ONEWEEK").Result.IsValid);
            Assert.Equal("ONEWEEK", service.GetOutlookForTodayPreference(user).Result.Preferences.Single(c => c.IsDefault == 1).Name);

            // With ONEWEEK the figures come from one past day: 2 days ahead, one week back. For
            // example, on a Wednesday this is last week's Friday, five days ago.
            var outlook = service.GetOutlookForToday(user, 2).Result.ToList;
            var day = DateTime.Today.AddDays(2 - 7);
            Assert.Equal(data.Sum(3, day, day).Traffic.ToString(Inv), outlook.Single(o => o.measurename == "TRAFFICOUTLOOKTODAY").measurevalue);
            var byHour = Enumerable.Range(data.Figures.Open, data.Figures.Hours.Count).Select(h => new { h, x = data.Sum(3, day, day, k => k == h) }).ToList();
            // ThenBy breaks a traffic tie in favour of the earlier hour.
            var busiest = byHour.OrderByDescending(b => b.x.Traffic).ThenBy(b => b.h).First();
            var highest = outlook.Single(o => o.measurename == "HIGHESTTRAFFICHOUR");
            Assert.Equal(busiest.x.Traffic.ToString(Inv), highest.measurevalue);
            Assert.StartsWith(busiest.h.ToString("00") + ":00", highest.hourrange);
            Assert.Equal(Srv.Server.Value("ConversionRate", busiest.x), outlook.Single(o => o.measurename == "CORRESPONDENTCONVERSIONHOUR").measurevalue);
            // Restores the default preference that other tests rely on.
            service.SaveOutlookForTodayPreference(user, "FOURWEEKS").Wait();
        }

        [Fact]
        public void SummaryHasOneRowPerPeriod()
        {
            var user = server.ServiceLogin("manager");
            user.StoreId = 2;
            var summary = service.GetSummaryDetails(user).Result;
            Assert.True(summary.IsValid);
            // The first three headers are the comparison column, then traffic and conversion.
            Assert.Equal(new[] { server.Label("comparison"), server.Label("TRAFFIC"), server.Label("CONVERSION") }, summary.summaryHeader.Take(3).Select(h => h.measuretext));
            Assert.Equal(server.Label("yesterday"), summary.summaryMeasure[0].name);
            var yesterday = data.Sum(2, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            Assert.Equal(Srv.Server.Value("Traffic", yesterday), summary.summaryMeasure[0].measurE1);
            Assert.Equal(Srv.Server.Value("ConversionRate", yesterday), summary.summaryMeasure[0].measurE2);
            var (from, to) = Srv.Server.Period("Last28Days");
            // Rows are found by period label, so only the yesterday row's position (first) is
            // fixed.
            Assert.Equal(Srv.Server.Value("Traffic", data.Sum(2, from, to)), summary.summaryMeasure.Single(m => m.name == server.Label("Last28Days")).measurE1);
        }

        [Fact]
        public void LeagueRanksStoresByConversion()
        {
            var league = service.GetLeagueDetails(server.ServiceLogin("manager"), 1).Result;
            var week = league.leagueMeasure.Where(m => m.TYPE == "last_7_days").ToList();
            // Positions run 1 to 4 within the last-seven-days block.
            Assert.Equal(new[] { 1, 2, 3, 4 }, week.Select(m => m.POSITION));
            var to = DateTime.Today.AddDays(-1);
            foreach (var row in week)
            {
                // The week ends yesterday and runs back six more days, seven days in all.
                var sum = data.Sum(data.Nodes.Single(n => n.Name == row.STORE).Id, to.AddDays(-6), to);
                Assert.Equal(Srv.Server.Value("Traffic", sum), row.TRAFFIC);
                Assert.Equal(Srv.Server.Value("ConversionRate", sum), row.CNRATE);
            }
            // The rate carries a trailing percent sign and an invariant decimal mark.
            var rates = week.Select(m => double.Parse(m.CNRATE.TrimEnd('%'), Inv)).ToList();
            // Rows must come in descending conversion rate.
            Assert.Equal(rates.OrderByDescending(r => r), rates);
            Assert.Equal(new[] { "last_7_days", "this_week", "this_month" }, league.leagueMeasure.Select(m => m.TYPE).Distinct());
        }

        [Fact]
        public void WhatIfImagesPointAtTheServer()
        {
            var images = service.GetWhatIfImages(server.ServiceLogin("manager")).Result.Images;
            Assert.Equal(new[] { 1, 2, 3, 27 }, images.Select(i => i.MeasureId));
            // The fourth image, measure 27, is named with the company currency.
            Assert.Equal(data.Companies[0].Currency, images[3].MeasureName);
            Assert.StartsWith(server.Url + "/", images[0].ImageUrl);
            using (var http = new HttpClient())
                Assert.Equal("image/png", http.GetAsync(images[0].ImageUrl).Result.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public void DiaryEntryIsSavedAndShownInTheSummary()
        {
            var user = server.ServiceLogin("leeds");
            user.StoreId = 11;
            var categories = service.GetDiaryCategories(user).Result.Categories;
            Assert.Equal("Météo", categories[0].CategoryName);
            var comments = service.GetDiaryComments(user, categories[0].CategoryId).Result.Comments;
            Assert.Equal(new[] { 11, 12, 13 }, comments.Select(c => c.CommentId));

            // EntryDate uses dd-MMM-yyyy with invariant month names, and FromTicks/ToTicks are
            // times of day.
            var entry = new DiaryDetails { EntryHierarchyID = 11, EntryCommentId = 11, EntryDate = DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy", Inv), FromTicks = "10:00", ToTicks = "11:30", EntryNotes = "Roadworks" };
            Assert.True(service.SaveDiaryNotes(user, entry).Result.IsValid);
            var diary = service.GetSummaryDetails(user).Result.summarydiary;
            // The summary joins the comment name with the notes and appends each time to the date.
            Assert.Contains(diary, d => d.commentname == comments[0].CommentName + ": Roadworks" && d.fromdate == entry.EntryDate + " 10:00" && d.todate == entry.EntryDate + " 11:30");
            Assert.Equal("leeds", server.SavedData().Diary.Last().User);
            // A comment id that does not exist makes the save fail.
            Assert.False(service.SaveDiaryNotes(user, new DiaryDetails { EntryHierarchyID = 11, EntryCommentId = 99, EntryDate = entry.EntryDate }).Result.IsValid);
        }

        [Fact]
        public void OccupancyComesFromTheZoneReadings()
        {
            var user = server.ServiceLogin("manager");
            user.StoreId = 11;
            var zones = service.GetZoneDetails(user, 11).Result.Zones;
            Assert.Equal(new[] { 1, 2 }, zones.Select(z => z.OrdId));
            Assert.Equal(data.Zones.Where(z => z.Store == 13).Select(z => z.Code), service.GetZoneDetails(user, 13).Result.Zones.Select(z => z.ZoneCode));
            var zone = data.Zones.First(z => z.Code == zones[0].ZoneCode);
            var occ = service.GetOccupansiDetails(user, 11, zone.Code).Result;
            int latest = zone.Readings.Last();
            // The band is the first, by ascending Below, whose limit is above the latest reading's
            // percentage of capacity, e.g. 30 of 50 is 60 and takes the first band with Below over
            // 60.
            var band = data.Occupancy.Levels.OrderBy(l => l.Below).First(l => 100.0 * latest / zone.Capacity < l.Below);
            Assert.Equal(latest, occ.occHeader[0].occupancy);
            Assert.Equal(band.Colour, occ.occHeader[0].colour);
            // ShowPage is 1 for store 11 and 0 for store 12 with the same zone code.
            Assert.Equal(1, occ.occHeader[0].ShowPage);
            Assert.Equal(zone.Readings.Select(r => (float)r), occ.occGraph.Select(g => g.occupancy));
            Assert.Single(occ.occEvent);
            Assert.Equal(0, service.GetOccupansiDetails(user, 12, zone.Code).Result.occHeader[0].ShowPage);
            Assert.Equal(new[] { 1, 2, 3, 11, 13 }, service.GetHierarchyStoresOcc(user, 0).Result.Stores.Select(s => s.hierarchyID));
            // Asking for node 3 gives an id 0 row first, then the node and its store 13.
            Assert.Equal(new[] { 0, 3, 13 }, service.GetHierarchyStoresOcc(user, 3).Result.Stores.Select(s => s.hierarchyID));
            Assert.Equal(new[] { 1, 3, 13 }, service.GetHierarchyUserStoreOcc(user, 13).Result.Stores.Select(s => s.hierarchyID));
        }

        [Fact]
        public void FilterDataGivesTheUsersTopNode()
        {
            var group = service.GetFilterData(server.ServiceLogin("manager"), string.Empty).Result;
            // A group-level user gets the filter and all four stores. A single-store user gets no
            // filter.
            Assert.Equal((1, 1, true, 4), (group.HierarchyID, group.LevelID, group.ShowFilter, group.TotalStoreCount));
            var store = service.GetFilterData(server.ServiceLogin("leeds"), string.Empty).Result;
            Assert.Equal((11, 3, false, 1), (store.HierarchyID, store.LevelID, store.ShowFilter, store.TotalStoreCount));
        }

        [Fact]
        public void PageVisitIsRecorded()
        {
            service.InsertPageVisit(server.ServiceLogin("manager"), "LEAGUETABLE", string.Empty).Wait();
            // The visit is expected as the newest entry in the saved file.
            var visit = server.SavedData().Visits.Last();
            Assert.Equal(("manager", "LEAGUETABLE"), (visit.User, visit.Menu));
        }

        [Fact]
        public void ForceUpdateInfoIsTheNewestOfThePlatform()
        {
            // The newest Android entry is chosen by release date, not by version text.
            var newest = data.Versions.Where(v => v.Platform == "Android").OrderBy(v => v.ReleaseDate).Last();
            var info = service.CheckForceUpdate("0.9", ALNERAService.MobilePlatform.Android.ToString()).Result.AppInfoDetail.Single();
            Assert.Equal((newest.VersionNo, newest.IsForceUpdate, newest.IsActive), (info.versionNo, info.isForceUpdate, info.isActive));
            // For iOS the answer must be the entry with id 3.
            Assert.Equal(3, service.CheckForceUpdate("1.0", "iOS").Result.AppInfoDetail.Single().id);
        }

        [Fact]
        public void PreferredNamesGiveStoreAndDate()
        {
            var names = service.GetPreferredNames(server.ServiceLogin("manager"), 13).Result.Names;
            Assert.Equal("Bristol Broadmead", names.Single(n => n.ShowOrder == 1).Name);
            // The date name is today in dd-MMM-yyyy with invariant month names.
            Assert.Equal(DateTime.Today.ToString("dd-MMM-yyyy", Inv), names.Single(n => n.ShowOrder == 2).Name);
        }

        [Fact]
        public void CallBackDataIsTheCompanys()
        {
            var callback = service.GetRequestCallBackData(server.ServiceLogin("leeds")).Result;
            Assert.True(callback.IsValid);
            // The subject is the one held under language "2" in the company's data.
            Assert.Equal((data.Companies[0].Email, data.Companies[0].Subject["2"], data.Companies[0].Client), (callback.Email, callback.Subject, callback.Client));

            // a company without a call-back contact: the server answers no row
            server.WithServer(changed => changed.Companies[0].Email = null, path =>
            {
                // A new service is made inside the WithServer block because the field was built
                // while the variable pointed at the shared server.
                var none = new ALNERAService().GetRequestCallBackData(server.ServiceLogin("leeds")).Result;
                Assert.True(none.IsValid);
                Assert.Null(none.Email);
            });
        }

        [Fact]
        public void AppSettingsAreFilteredByName()
        {
            var user = server.ServiceLogin("manager");
            Assert.Equal("support@alnera.example", service.GetAppSettings(user, "SupportEmail").Result.AppSettings.Single().SETTINGSVALUE);
            // An empty name returns every setting.
            Assert.Equal(data.Settings.Count, service.GetAppSettings(user, string.Empty).Result.AppSettings.Count);
        }

        [Fact]
        public void SampleApiAnswers()
        {
            Assert.Contains("\"id\":1", service.CheckSampleAPI().Result);
        }

        [Fact]
        public void HelperSubmitLoginNeedsNameAndPassword()
        {
            string message = null;
            // An empty user name fails with a message. Any non-empty pair is accepted without
            // reaching the server.
            Assert.False(new Helper().SubmitLogin("", "secret", ref message));
            Assert.Equal("Username or Password cannot be empty", message);
            Assert.True(new Helper().SubmitLogin("manager", "secret", ref message));
            Assert.Equal("Login Successful!", message);
        }

        [Fact]
        public void RegistrationSubmitCommandSubmitsTheForm()
        {
            var model = new RegistrationViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            model.SubmitCommand.Execute(null);
            Assert.Equal("Form Submitted", model.RegistrationNumber);
            // Running the command raises PropertyChanged once, for RegistrationNumber only.
            Assert.Equal(new[] { "RegistrationNumber" }, changed);
        }

        [Fact]
        public void ErrorsGiveTheirTexts()
        {
            // The error texts below come from AppSession, so English labels are loaded there
            // first.
            AppSession.ResourceDetail = service.GetInitialResources(1).Result;
            AppSession.SelectedLanguageID = "1";

            var wrong = service.AuthenticateUser(new User { UserName = "manager", Password = "wrong", SerialKey = ServerFixture.Company }).Result;
            Assert.False(wrong.IsValid);
            Assert.Equal(server.Label("INVALIDUSERNAMEORPASSWORD"), wrong.Message);

            var unknown = service.AuthenticateSerialKey("NOSUCHCOMPANY").Result;
            Assert.False(unknown.IsValid);
            Assert.Equal(server.Label("INVALIDCOMPANYID"), unknown.Message);
            // A correct name and password still fail under an unknown company id.
            Assert.False(service.AuthenticateUser(new User { UserName = "manager", Password = "manager1", SerialKey = "NOSUCHCOMPANY" }).Result.IsValid);

            var user = server.ServiceLogin("manager");
            string token = user.Token;
            service.Logout(user).Wait();
            // A second logout with the same user is refused as an invalid token.
            var again = service.Logout(user).Result;
            Assert.False(again.IsValid);
            Assert.False(again.IsValidToken);
            // Puts the old token back on the user so the next call sends the token whose session
            // has ended.
            user.Token = token;
            var menus = service.GetMenus(user).Result;
            Assert.False(menus.IsValidToken);
            Assert.False(menus.IsValid);
            Assert.Equal(server.Label("SESSIONEXPIRED"), menus.Message);

            // Binding to port 0 and stopping at once gives a loopback port with nothing listening
            // on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ALNERAService offline;
            try
            {
                // The address is only read when a service is made, so the variable is changed just
                // for this construction and then reset for the other tests.
                Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", "http://127.0.0.1:" + port);
                offline = new ALNERAService();
            }
            finally
            {
                Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", server.Url);
            }
            // Each call against the dead port must fail with a non-empty message rather than
            // throw.
            var serial = offline.AuthenticateSerialKey(ServerFixture.Company).Result;
            Assert.False(serial.IsValid);
            Assert.False(string.IsNullOrEmpty(serial.Message));
            var noServer = offline.GetMenus(user).Result;
            Assert.False(noServer.IsValid);
            Assert.False(string.IsNullOrEmpty(noServer.Message));
            Assert.False(string.IsNullOrEmpty(offline.GetOccupansiDetails(user, 11, "Z1").Result.Message));
        }
    }
}
