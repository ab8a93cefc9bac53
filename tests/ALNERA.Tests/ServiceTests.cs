using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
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
        const string Company = "ALNERADEMO";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly ServerFixture server;
        readonly ALNERAService service = new ALNERAService();
        readonly Srv.Data data;

        public ServiceTests(ServerFixture server)
        {
            this.server = server;
            data = server.SavedData();
        }

        User Login(string name)
        {
            var user = service.AuthenticateUser(new User { UserName = name, Password = data.Users.First(u => u.Name == name).Password, SerialKey = Company }).Result;
            Assert.True(user.IsValid, user.Message);
            return user;
        }

        string Label(string key, int lang = 1)
        {
            return data.Labels[lang.ToString(Inv)].First(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
        }

        // Expected figures, summed here from the hourly figures of the data file.
        List<Srv.Node> StoresUnder(int id)
        {
            return data.Nodes.Where(n => n.Traffic > 0 && Chain(n).Any(c => c.Id == id)).ToList();
        }

        IEnumerable<Srv.Node> Chain(Srv.Node n)
        {
            for (; n != null; n = data.Nodes.FirstOrDefault(p => p.Id == n.Parent))
                yield return n;
        }

        (int Traffic, int Transactions, decimal Sales) Sum(int id, DateTime from, DateTime to, int hour = -1)
        {
            int traffic = 0, transactions = 0;
            decimal sales = 0;
            foreach (var store in StoresUnder(id))
                for (var day = from; day <= to; day = day.AddDays(1))
                    for (int h = 0; h < 24; h++)
                        if (hour < 0 || hour == h)
                        {
                            var x = data.Hour(store, day, h);
                            traffic += x.Traffic;
                            transactions += x.Transactions;
                            sales += x.Sales;
                        }
            return (traffic, transactions, sales);
        }

        static string Pct(int part, int whole)
        {
            return (whole == 0 ? 0.0 : 100.0 * part / whole).ToString("0.0", Inv) + "%";
        }

        static string Expected(string type, (int Traffic, int Transactions, decimal Sales) x)
        {
            switch (type)
            {
                case "Traffic": return x.Traffic.ToString(Inv);
                case "Transactions": return x.Transactions.ToString(Inv);
                case "Sales": return x.Sales.ToString("0.00", Inv);
                case "ConversionRate": return Pct(x.Transactions, x.Traffic);
                case "ATV_GBP": return (x.Transactions == 0 ? 0m : x.Sales / x.Transactions).ToString("0.00", Inv);
            }
            throw new ArgumentException(type);
        }

        static DateTime Monday(DateTime day)
        {
            return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }

        /// <summary>The days each period name covers, counted from today.</summary>
        static (DateTime, DateTime) Period(string name)
        {
            var today = DateTime.Today;
            var weekAgo = today.AddDays(-7);
            switch (name)
            {
                case "yesterday": return (today.AddDays(-1), today.AddDays(-1));
                case "lastWeek": return (Monday(today).AddDays(-7), Monday(today).AddDays(-1));
                case "sameDayLastWeek": return (today.AddDays(-8), today.AddDays(-8));
                case "Today": return (new DateTime(today.Year, today.Month, 1), today);
                case "MTDLW": return (new DateTime(weekAgo.Year, weekAgo.Month, 1), weekAgo);
                case "Last7Days": return (today.AddDays(-7), today.AddDays(-1));
                case "Last28Days": return (today.AddDays(-28), today.AddDays(-1));
                case "WeekToDate": return (Monday(today), today);
            }
            throw new ArgumentException(name);
        }

        /// <summary>Calls again when the hour turned during the call (today's figures grow by the hour).</summary>
        static T SameHour<T>(Func<T> call)
        {
            int hour = DateTime.Now.Hour;
            T result = call();
            return DateTime.Now.Hour == hour ? result : call();
        }

        [Fact]
        public void CompanyIdIsChecked()
        {
            Assert.True(service.AuthenticateSerialKey(Company.ToLowerInvariant()).Result.IsValid);
        }

        [Fact]
        public void LoginGivesTokenAndLanguage()
        {
            var manager = Login("manager");
            var leeds = Login("leeds");
            Assert.Equal(32, manager.Token.Length);
            Assert.NotEqual(manager.Token, leeds.Token);
            Assert.Equal(data.Users.First(u => u.Name == "leeds").Language, leeds.LanguageId);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var user = service.Logout(Login("manager")).Result;
            Assert.True(user.IsValid);
            Assert.Equal(service.GetResourceValue("LOGGEDOUTSUCCESSFULLY"), user.Message);
        }

        [Fact]
        public void LanguagesAndLabelsLoad()
        {
            var languages = service.GetInitialLanguage().Result;
            Assert.Equal(new[] { "English", "Français" }, languages.Languages.Select(l => l.DisplayName));
            var french = service.GetInitialResources(2).Result;
            Assert.True(french.Resources.All(r => r.languageID == "2"));
            Assert.Equal(data.Labels["2"].Count, french.Resources.Count);
            var all = service.GetResource(Login("manager")).Result;
            Assert.Equal(data.Labels.Sum(l => l.Value.Count), all.Resources.Count);

            AppSession.ResourceDetail = all;
            AppSession.SelectedLanguageID = "2";
            Assert.Equal(Label("SESSIONEXPIRED", 2), service.GetResourceValue("SessionExpired"));
            // every label key of the code has a text in both languages
            foreach (var key in Enum.GetNames(typeof(ALNERAService.EnumResourceLabels)))
                foreach (var lang in new[] { "1", "2" })
                    Assert.True(all.Resources.Any(r => r.languageID == lang && string.Equals(r.resourceName, key, StringComparison.OrdinalIgnoreCase)), key + " in " + lang);
        }

        [Fact]
        public void MenusAreReadSavedAndReadBack()
        {
            var user = Login("north");
            string saved = data.Users.First(u => u.Name == "north").Menus;
            var menus = service.GetMenus(user).Result.Menus;
            Assert.Equal(saved, string.Join(",", menus.Select(m => m.MenuID + (m.IsEnabled ? ":1" : ":0"))));
            Assert.Equal(Label("WEEKTODATESTATS"), menus.First(m => m.MenuName == "WEEKTODATESTATS").MenuValue);
            Assert.Equal(data.Menus.Count, menus.Count);

            Assert.True(service.SaveMenus(user, "12:1,1:0,2:1").Result.IsValid);
            menus = service.GetMenus(user).Result.Menus;
            Assert.Equal(new[] { 12, 1, 2 }, menus.Take(3).Select(m => m.MenuID));
            Assert.False(menus[1].IsEnabled);
            Assert.False(service.SaveMenus(user, "99:1").Result.IsValid);
            Assert.True(service.SaveMenus(user, saved).Result.IsValid);
        }

        [Fact]
        public void MeasuresAreReadSavedAndReadBack()
        {
            var user = Login("north");
            var owner = data.Users.First(u => u.Name == "north");
            var measures = service.GetMeasures(user).Result.Measures;
            Assert.Equal(owner.Measures, string.Join(",", measures.Select(m => m.MeasureId)));
            Assert.Equal(Label("TRAFFIC"), measures.First(m => m.MeasureId == 1).MeasureText);

            Assert.True(service.SaveMeasures(user, "3,1").Result.IsValid);
            Assert.Equal(new[] { 3, 1, 4, 5, 2 }, service.GetMeasures(user).Result.Measures.Select(m => m.MeasureId));
            Assert.Equal(2, service.AddPreferredSelectedMeasure(user, 2).Result.PreferencesValue);
            Assert.Equal(2, service.GetPreferredSelectedMeasure(user).Result.PreferredSelectedMeasure);
            Assert.False(service.SaveMeasures(user, "3,3").Result.IsValid);

            service.SaveMeasures(user, owner.Measures).Wait();
            service.AddPreferredSelectedMeasure(user, owner.MeasureCount).Wait();
        }

        [Fact]
        public void HierarchyIsFilteredByUserAndNode()
        {
            var manager = Login("manager");
            Assert.Equal(data.Nodes.Select(n => n.Id), service.GetHierarchyStores(manager, 0).Result.Stores.Select(s => s.hierarchyID));
            var north = service.GetHierarchyStores(manager, 2).Result.Stores;
            Assert.Equal(new[] { 0, 2, 11, 12 }, north.Select(s => s.hierarchyID));
            Assert.Equal((data.Labels["1"]["AllStore"], 3, "Store"), (north[0].hierarchyName, north[0].levelID, north[0].labelText));
            var chain = service.GetHierarchyUserStore(manager, 13).Result.Stores;
            Assert.Equal(new[] { 1, 3, 13 }, chain.Select(s => s.hierarchyID));
            Assert.Equal(new[] { "Group", "Region", "Store" }, chain.Select(s => s.labelText));
            Assert.Equal(6, chain[2].levelOrderID);
            Assert.Equal(new[] { 11, 12, 13, 14 }, service.GetPreferableStores(manager).Result.Stores.Select(s => s.hierarchyID));

            var leeds = Login("leeds");
            Assert.Equal(new[] { 11 }, service.GetHierarchyStores(leeds, 1).Result.Stores.Select(s => s.hierarchyID));
            Assert.Equal(new[] { 11 }, service.GetHierarchyUserStore(leeds, 0).Result.Stores.Select(s => s.hierarchyID));
        }

        [Fact]
        public void PreferredStoreIsSavedAndChecked()
        {
            Assert.Null(service.CheckPreferableStoreStorage(Login("north")).Result);
            var manager = Login("manager");
            Assert.Equal(12, service.CheckPreferableStoreStorage(manager).Result.hierarchyID);
            Assert.True(service.UpdatePreferableStore(manager, 14).Result.IsValid);
            Assert.Equal(14, service.CheckPreferableStoreStorage(manager).Result.hierarchyID);
            Assert.False(service.UpdatePreferableStore(manager, 2).Result.IsValid);
            Assert.True(service.UpdatePreferableStore(manager, 12).Result.IsValid);
            Assert.False(service.UpdatePreferableStore(Login("leeds"), 12).Result.IsValid);
        }

        [Fact]
        public void StatsOfEachPeriodMatchTheData()
        {
            var user = Login("north");
            string order = data.Users.First(u => u.Name == "north").Measures;
            var routes = new Dictionary<string, Func<StatusDetails>>
            {
                { "yesterday,lastWeek,sameDayLastWeek", () => service.GetYesterdaysStatus(user, 12).Result },
                { "Last7Days,Last28Days,WeekToDate", () => service.GetWeekToDateStats(user, 2).Result },
                { "Today,MTDLW", () => service.GetMonthToDateStats(user, 11).Result }
            };
            foreach (var route in routes)
            {
                var list = SameHour(() => route.Value().StatusList);
                Assert.Equal(route.Key, string.Join(",", list.Select(s => s.name).Distinct()));
                foreach (var period in list.GroupBy(s => s.name))
                {
                    Assert.Equal(order, string.Join(",", period.Select(s => s.measureid)));
                    var (from, to) = Period(period.Key);
                    foreach (var s in period)
                    {
                        Assert.Equal(from.ToString("yyyy-MM-dd"), s.sdate);
                        Assert.Equal(to.ToString("yyyy-MM-dd"), s.edate);
                        Assert.Equal(Expected(s.measuretype, Sum(s.storeid, from, to)), s.measurevalue);
                    }
                }
            }
            var wic = service.GetYesterdaysStatusWIC(user, 2).Result.StatusList;
            var yesterday = Sum(2, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            Assert.Equal(new[] { 1, 2, 3 }, wic.Select(s => s.measureid));
            Assert.Equal(Pct(yesterday.Transactions, yesterday.Traffic), wic[1].measurevalue);
            Assert.False(service.GetYesterdaysStatus(user, 13).Result.IsValid);
        }

        [Fact]
        public void TodaysStatsGiveTheHoursSoFar()
        {
            var stats = SameHour(() => service.GetTodaysStatsDetails(Login("manager"), 11).Result);
            var hours = Enumerable.Range(data.Figures.Open, data.Figures.Hours.Count).Where(h => h < DateTime.Now.Hour).ToList();
            Assert.Equal(hours.Select(h => Sum(11, DateTime.Today, DateTime.Today, h).Traffic.ToString(Inv)), stats.nearTimeMeasure.Select(m => m.traffic));
            Assert.Equal(hours.Count, stats.nearTimeHeader[0].hasRows);
            Assert.Equal(Sum(11, DateTime.Today, DateTime.Today).Traffic.ToString(Inv), stats.nearTimeHeader[0].value);
        }

        [Fact]
        public void OutlookComesFromTheSameWeekdayInPastWeeks()
        {
            var user = Login("manager");
            user.StoreId = 3;
            var choices = service.GetOutlookForTodayPreference(user).Result.Preferences;
            Assert.Equal("FOURWEEKS", choices.Single(c => c.IsDefault == 1).Name);
            Assert.True(service.SaveOutlookForTodayPreference(user, "ONEWEEK").Result.IsValid);
            Assert.Equal("ONEWEEK", service.GetOutlookForTodayPreference(user).Result.Preferences.Single(c => c.IsDefault == 1).Name);

            var outlook = service.GetOutlookForToday(user, 2).Result.ToList;
            var day = DateTime.Today.AddDays(2 - 7);
            Assert.Equal(Sum(3, day, day).Traffic.ToString(Inv), outlook.Single(o => o.measurename == "TRAFFICOUTLOOKTODAY").measurevalue);
            var byHour = Enumerable.Range(data.Figures.Open, data.Figures.Hours.Count).Select(h => new { h, x = Sum(3, day, day, h) }).ToList();
            var busiest = byHour.OrderByDescending(b => b.x.Traffic).ThenBy(b => b.h).First();
            var highest = outlook.Single(o => o.measurename == "HIGHESTTRAFFICHOUR");
            Assert.Equal(busiest.x.Traffic.ToString(Inv), highest.measurevalue);
            Assert.StartsWith(busiest.h.ToString("00") + ":00", highest.hourrange);
            Assert.Equal(Pct(busiest.x.Transactions, busiest.x.Traffic), outlook.Single(o => o.measurename == "CORRESPONDENTCONVERSIONHOUR").measurevalue);
            service.SaveOutlookForTodayPreference(user, "FOURWEEKS").Wait();
        }

        [Fact]
        public void SummaryHasOneRowPerPeriod()
        {
            var user = Login("manager");
            user.StoreId = 2;
            var summary = service.GetSummaryDetails(user).Result;
            Assert.True(summary.IsValid);
            Assert.Equal(new[] { Label("comparison"), Label("TRAFFIC"), Label("CONVERSION") }, summary.summaryHeader.Take(3).Select(h => h.measuretext));
            Assert.Equal(Label("yesterday"), summary.summaryMeasure[0].name);
            var yesterday = Sum(2, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            Assert.Equal(Expected("Traffic", yesterday), summary.summaryMeasure[0].measurE1);
            Assert.Equal(Expected("ConversionRate", yesterday), summary.summaryMeasure[0].measurE2);
            var (from, to) = Period("Last28Days");
            Assert.Equal(Expected("Traffic", Sum(2, from, to)), summary.summaryMeasure.Single(m => m.name == Label("Last28Days")).measurE1);
        }

        [Fact]
        public void LeagueRanksStoresByConversion()
        {
            var league = service.GetLeagueDetails(Login("manager"), 1).Result;
            var week = league.leagueMeasure.Where(m => m.TYPE == "last_7_days").ToList();
            Assert.Equal(new[] { 1, 2, 3, 4 }, week.Select(m => m.POSITION));
            var to = DateTime.Today.AddDays(-1);
            foreach (var row in week)
            {
                var sum = Sum(data.Nodes.Single(n => n.Name == row.STORE).Id, to.AddDays(-6), to);
                Assert.Equal(Expected("Traffic", sum), row.TRAFFIC);
                Assert.Equal(Pct(sum.Transactions, sum.Traffic), row.CNRATE);
            }
            var rates = week.Select(m => double.Parse(m.CNRATE.TrimEnd('%'), Inv)).ToList();
            Assert.Equal(rates.OrderByDescending(r => r), rates);
            Assert.Equal(new[] { "last_7_days", "this_week", "this_month" }, league.leagueMeasure.Select(m => m.TYPE).Distinct());
        }

        [Fact]
        public void WhatIfImagesPointAtTheServer()
        {
            var images = service.GetWhatIfImages(Login("manager")).Result.Images;
            Assert.Equal(new[] { 1, 2, 3, 27 }, images.Select(i => i.MeasureId));
            Assert.Equal(data.Companies[0].Currency, images[3].MeasureName);
            Assert.StartsWith(server.Url + "/", images[0].ImageUrl);
            using (var http = new HttpClient())
                Assert.Equal("image/png", http.GetAsync(images[0].ImageUrl).Result.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public void DiaryEntryIsSavedAndShownInTheSummary()
        {
            var user = Login("leeds");
            user.StoreId = 11;
            var categories = service.GetDiaryCategories(user).Result.Categories;
            Assert.Equal("Météo", categories[0].CategoryName);
            var comments = service.GetDiaryComments(user, categories[0].CategoryId).Result.Comments;
            Assert.Equal(new[] { 11, 12, 13 }, comments.Select(c => c.CommentId));

            var entry = new DiaryDetails { EntryHierarchyID = 11, EntryCommentId = 11, EntryDate = DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy", Inv), FromTicks = "10:00", ToTicks = "11:30", EntryNotes = "Roadworks" };
            Assert.True(service.SaveDiaryNotes(user, entry).Result.IsValid);
            var diary = service.GetSummaryDetails(user).Result.summarydiary;
            Assert.Contains(diary, d => d.commentname == comments[0].CommentName + ": Roadworks" && d.fromdate == entry.EntryDate + " 10:00" && d.todate == entry.EntryDate + " 11:30");
            Assert.Equal("leeds", server.SavedData().Diary.Last().User);
            Assert.False(service.SaveDiaryNotes(user, new DiaryDetails { EntryHierarchyID = 11, EntryCommentId = 99, EntryDate = entry.EntryDate }).Result.IsValid);
        }

        [Fact]
        public void OccupancyComesFromTheZoneReadings()
        {
            var user = Login("manager");
            user.StoreId = 11;
            var zones = service.GetZoneDetails(user, 11).Result.Zones;
            Assert.Equal(new[] { 1, 2 }, zones.Select(z => z.OrdId));
            var zone = data.Zones.First(z => z.Code == zones[0].ZoneCode);
            var occ = service.GetOccupansiDetails(user, 11, zone.Code).Result;
            int latest = zone.Readings.Last();
            var band = data.Occupancy.Levels.OrderBy(l => l.Below).First(l => 100.0 * latest / zone.Capacity < l.Below);
            Assert.Equal(latest, occ.occHeader[0].occupancy);
            Assert.Equal(band.Colour, occ.occHeader[0].colour);
            Assert.Equal(1, occ.occHeader[0].ShowPage);
            Assert.Equal(zone.Readings.Select(r => (float)r), occ.occGraph.Select(g => g.occupancy));
            Assert.Single(occ.occEvent);
            Assert.Equal(0, service.GetOccupansiDetails(user, 12, zone.Code).Result.occHeader[0].ShowPage);
            Assert.Equal(new[] { 1, 2, 3, 11, 13 }, service.GetHierarchyStoresOcc(user, 0).Result.Stores.Select(s => s.hierarchyID));
            Assert.Equal(new[] { 0, 3, 13 }, service.GetHierarchyStoresOcc(user, 3).Result.Stores.Select(s => s.hierarchyID));
            Assert.Equal(new[] { 1, 3, 13 }, service.GetHierarchyUserStoreOcc(user, 13).Result.Stores.Select(s => s.hierarchyID));
        }

        [Fact]
        public void FilterDataGivesTheUsersTopNode()
        {
            var group = service.GetFilterData(Login("manager"), string.Empty).Result;
            Assert.Equal((1, 1, true, 4), (group.HierarchyID, group.LevelID, group.ShowFilter, group.TotalStoreCount));
            var store = service.GetFilterData(Login("leeds"), string.Empty).Result;
            Assert.Equal((11, 3, false, 1), (store.HierarchyID, store.LevelID, store.ShowFilter, store.TotalStoreCount));
        }

        [Fact]
        public void PageVisitIsRecorded()
        {
            service.InsertPageVisit(Login("manager"), "LEAGUETABLE", string.Empty).Wait();
            var visit = server.SavedData().Visits.Last();
            Assert.Equal(("manager", "LEAGUETABLE"), (visit.User, visit.Menu));
        }

        [Fact]
        public void ForceUpdateInfoIsTheNewestOfThePlatform()
        {
            var newest = data.Versions.Where(v => v.Platform == "Android").OrderBy(v => v.ReleaseDate).Last();
            var info = service.CheckForceUpdate("0.9", ALNERAService.MobilePlatform.Android.ToString()).Result.AppInfoDetail.Single();
            Assert.Equal((newest.VersionNo, newest.IsForceUpdate, newest.IsActive), (info.versionNo, info.isForceUpdate, info.isActive));
            Assert.Equal(3, service.CheckForceUpdate("1.0", "iOS").Result.AppInfoDetail.Single().id);
        }

        [Fact]
        public void PreferredNamesGiveStoreAndDate()
        {
            var names = service.GetPreferredNames(Login("manager"), 13).Result.Names;
            Assert.Equal("Bristol Broadmead", names.Single(n => n.ShowOrder == 1).Name);
            Assert.Equal(DateTime.Today.ToString("dd-MMM-yyyy", Inv), names.Single(n => n.ShowOrder == 2).Name);
        }

        [Fact]
        public void CallBackDataIsTheCompanys()
        {
            var callback = service.GetRequestCallBackData(Login("leeds")).Result;
            Assert.True(callback.IsValid);
            Assert.Equal((data.Companies[0].Email, data.Companies[0].Subject["2"], data.Companies[0].Client), (callback.Email, callback.Subject, callback.Client));
        }

        [Fact]
        public void AppSettingsAreFilteredByName()
        {
            var user = Login("manager");
            Assert.Equal("support@alnera.example", service.GetAppSettings(user, "SupportEmail").Result.AppSettings.Single().SETTINGSVALUE);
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
            Assert.Equal(new[] { "RegistrationNumber" }, changed);
        }

        [Fact]
        public void ErrorsGiveTheirTexts()
        {
            AppSession.ResourceDetail = service.GetInitialResources(1).Result;
            AppSession.SelectedLanguageID = "1";

            var wrong = service.AuthenticateUser(new User { UserName = "manager", Password = "wrong", SerialKey = Company }).Result;
            Assert.False(wrong.IsValid);
            Assert.Equal(Label("INVALIDUSERNAMEORPASSWORD"), wrong.Message);

            var unknown = service.AuthenticateSerialKey("NOSUCHCOMPANY").Result;
            Assert.False(unknown.IsValid);
            Assert.Equal(Label("INVALIDCOMPANYID"), unknown.Message);
            Assert.False(service.AuthenticateUser(new User { UserName = "manager", Password = "manager1", SerialKey = "NOSUCHCOMPANY" }).Result.IsValid);

            var user = Login("manager");
            string token = user.Token;
            service.Logout(user).Wait();
            user.Token = token;
            var menus = service.GetMenus(user).Result;
            Assert.False(menus.IsValidToken);
            Assert.False(menus.IsValid);
            Assert.Equal(Label("SESSIONEXPIRED"), menus.Message);

            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ALNERAService offline;
            try
            {
                Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", "http://127.0.0.1:" + port);
                offline = new ALNERAService();
            }
            finally
            {
                Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", server.Url);
            }
            var serial = offline.AuthenticateSerialKey(Company).Result;
            Assert.False(serial.IsValid);
            Assert.False(string.IsNullOrEmpty(serial.Message));
            var noServer = offline.GetMenus(user).Result;
            Assert.False(noServer.IsValid);
            Assert.False(string.IsNullOrEmpty(noServer.Message));
        }
    }
}
