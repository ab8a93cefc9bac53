// Replacement of the company's web API: every route ALNERAService calls, each answer computed from data.json and the request.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http.Features;

AlneraServer.Server.Build(args).Run();

namespace AlneraServer
{
    /// <summary>The fields any request body of ALNERAService may carry (StoresHeader, CommentsHeader,
    /// PreferenceHeader, LaunchAppHeader, LaunchAppLanguageCode, DiaryDetails); names match case-insensitively.</summary>
    public class Req
    {
        public int StoreId { get; set; }
        public int LanguageId { get; set; }
        public int DescLanguageId { get; set; }
        public string UserName { get; set; }
        public string RepDate { get; set; }
        public string MenuName { get; set; }
        public string ZoneCode { get; set; }
        public string CategoryId { get; set; }
        public string PreferencesName { get; set; }
        public string MobilePlatform { get; set; }
        public int EntryHierarchyID { get; set; }
        public string EntryDate { get; set; }
        public int EntryCommentId { get; set; }
        public string EntryNotes { get; set; }
        public string FromTicks { get; set; }
        public string ToTicks { get; set; }
    }

    public class Server
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly JsonSerializerOptions ReadJson = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, NumberHandling = JsonNumberHandling.AllowReadingFromString };
        static readonly JsonSerializerOptions WriteJson = new JsonSerializerOptions { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        /// <summary>The blank placeholder served for every image URL (a 1x1 transparent PNG).</summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
        static readonly string[] SummaryPeriods = { "yesterday", "sameDayLastWeek", "lastWeek", "WeekToDate", "Last7Days", "Last28Days" };

        readonly Data data;
        readonly string path;
        readonly ConcurrentDictionary<string, Session> tokens = new ConcurrentDictionary<string, Session>();

        class Session { public User User; public Company Company; }

        /// <summary>Answers a status code with its own reason phrase (ALNERAService reads "Invalid Token").</summary>
        class Status : IResult
        {
            readonly int code;
            readonly string phrase;
            public Status(int code, string phrase) { this.code = code; this.phrase = phrase; }
            public Task ExecuteAsync(HttpContext c)
            {
                c.Response.StatusCode = code;
                c.Features.Get<IHttpResponseFeature>().ReasonPhrase = phrase;
                return Task.CompletedTask;
            }
        }

        Server(Data data, string path) { this.data = data; this.path = path; }

        /// <summary>Builds the server from the command line: --urls http://127.0.0.1:PORT [--data PATH].</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            var app = builder.Build();
            string path = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            new Server(Data.Load(path), path).Map(app);
            return app;
        }

        void Map(WebApplication app)
        {
            app.MapGet("/images/{name}", () => Results.File(Png, "image/png"));
            app.MapGet("/posts/{id:int}", (int id) => Results.Json(new { id }, WriteJson));
            app.MapPost("/api/Serial", (HttpContext c) => data.Companies.Any(x => Same(x.Id, c.Request.Query["SiteName"])) ? "true" : "false");
            app.MapPost("/api/Serial/GetSupportedLanguage", () => Results.Json(data.Languages.Select(l => new { LanguageID = l.Id, LanguageName = l.Name, DisplayName = l.Display }), WriteJson));
            app.MapPost("/api/Serial/LaunchResources_V1", async (HttpContext c) =>
            {
                var q = await Body(c.Request);
                return Results.Json(Resources(data.Languages.Where(l => l.Id == q.LanguageId)), WriteJson);
            });
            app.MapPost("/api/Serial/LaunchAppVersionInfo", async (HttpContext c) =>
            {
                var q = await Body(c.Request);
                return Results.Json(data.Versions.Where(v => Same(v.Platform, q.MobilePlatform)).OrderByDescending(v => v.ReleaseDate).ThenByDescending(v => v.Id).Take(1)
                    .Select(v => new { id = v.Id, versionNo = v.VersionNo, releaseDate = v.ReleaseDate, description = v.Description, rootURL = v.RootUrl, isActive = v.IsActive, isForceUpdate = v.IsForceUpdate }), WriteJson);
            });
            app.MapPost("/api/AuthToken/Login", (HttpContext c) => Login(c));

            Mobile(app, "Logout", (s, q, r) => tokens.TryRemove(r.Query["tokenId"].ToString(), out _) ? "true" : "false");
            Mobile(app, "Resources_V1", (s, q, r) => Resources(data.Languages));
            Mobile(app, "ShowFilter", (s, q, r) =>
            {
                var root = data.Node(s.User.Root);
                int stores = Visible(s).Count(data.IsStore);
                return new[] { new { HierarchyID = root.Id, LevelID = root.Level, ShowFilter = stores > 1, TotalStoreCount = stores } };
            });
            Mobile(app, "AppMenusV3", (s, q, r) => UserMenus(s.User).Select(m => new { MenuID = m.Menu.Id, MenuName = m.Menu.Name, MenuValue = L(Lang(q, s), m.Menu.Name), ImageURL = Img(r, m.Menu.Image), LanguageID = Lang(q, s), IsEnabled = m.On }));
            Mobile(app, "UpdateAllUserMenusV2", (s, q, r) =>
            {
                var parts = Split(q.PreferencesName);
                if (parts.Length == 0 || parts.Any(p => !data.Menus.Any(m => p == m.Id + ":1" || p == m.Id + ":0")))
                    return new Status(400, "Bad Request");
                s.User.Menus = string.Join(",", parts);
                return Save();
            });
            Mobile(app, "GetMeasures", (s, q, r) => UserMeasures(s.User).Select((m, i) => new { UserId = s.User.Name, MeasureId = m.Id, ImageUrl = Img(r, m.Image), MeasureText = L(Lang(q, s), m.Label), DisplayOrder = i + 1 }));
            Mobile(app, "UpdateUserMeasures", (s, q, r) =>
            {
                var ids = Split(q.PreferencesName);
                if (ids.Length == 0 || ids.Distinct().Count() != ids.Length || ids.Any(id => !data.Measures.Any(m => m.Id.ToString(Inv) == id)))
                    return new Status(400, "Bad Request");
                s.User.Measures = string.Join(",", ids.Concat(UserMeasures(s.User).Select(m => m.Id.ToString(Inv)).Where(id => !ids.Contains(id))));
                return Save();
            });
            Mobile(app, "GetAllPreferredSelectedMeasure", (s, q, r) => s.User.MeasureCount.ToString(Inv));
            Mobile(app, "AddAllPreferredSelectedMeasure", (s, q, r) =>
            {
                int count;
                if (!int.TryParse(q.CategoryId, out count) || count < 1 || count > data.Measures.Count)
                    return new Status(400, "Bad Request");
                s.User.MeasureCount = count;
                Save();
                return count.ToString(Inv);
            });
            Mobile(app, "GetTodaysOutlook_V1", (s, q, r) => data.Outlooks.Select(o => new { Id = o.Id, Name = o.Name, Value = L(Lang(q, s), o.Name), IsDefault = o.Name == s.User.Outlook ? 1 : 0 }));
            Mobile(app, "AddTodaysOutlook", (s, q, r) =>
            {
                if (!data.Outlooks.Any(o => o.Name == q.PreferencesName))
                    return new Status(400, "Bad Request");
                s.User.Outlook = q.PreferencesName;
                return Save();
            });
            Mobile(app, "ValidateStore", (s, q, r) => (Visible(s).Any(n => n.Id == s.User.PreferredStore && data.IsStore(n)) ? s.User.PreferredStore : 0).ToString(Inv));
            Mobile(app, "AddPreferredStore", (s, q, r) =>
            {
                if (!Visible(s).Any(n => n.Id == q.StoreId && data.IsStore(n)))
                    return new Status(400, "Bad Request");
                s.User.PreferredStore = q.StoreId;
                return Save();
            });
            Mobile(app, "GetAllStores", (s, q, r) => Visible(s).Where(data.IsStore).Select(n => Store(n, s, Lang(q, s))));
            Mobile(app, "HierarchyAPPStores_V1", (s, q, r) => Placeholders(Visible(s), s, q).Concat(Under(Visible(s), q.StoreId).Select(n => Store(n, s, Lang(q, s)))));
            Mobile(app, "HierarchyAPPStoresOcc_V1", (s, q, r) => Placeholders(OccVisible(s), s, q).Concat(Under(OccVisible(s), q.StoreId).Select(n => Store(n, s, Lang(q, s)))));
            Mobile(app, "GetHierarchyUserStore", (s, q, r) => ChainTo(Visible(s), s, q.StoreId).Select(n => Store(n, s, Lang(q, s))));
            Mobile(app, "GetHierarchyUserStoreOcc", (s, q, r) => ChainTo(OccVisible(s), s, q.StoreId).Select(n => Store(n, s, Lang(q, s))));
            Mobile(app, "GetPreferredNames_V1", (s, q, r) => new[]
            {
                new { ShowOrder = 1, Name = (NodeFor(s, q.StoreId) ?? data.Node(s.User.Root)).Name },
                new { ShowOrder = 2, Name = DateTime.Today.ToString("dd-MMM-yyyy", Inv) }
            });
            Mobile(app, "RequestCallBack", (s, q, r) => new[] { new { ID = (data.Companies.IndexOf(s.Company) + 1).ToString(Inv), Email = s.Company.Email, Subject = Text(s.Company.Subject, Lang(q, s)), LanguageID = Lang(q, s).ToString(Inv), Client = s.Company.Client } }.Where(c => c.Email != null));
            Mobile(app, "GetAppSettings", (s, q, r) => data.Settings.Where(x => string.IsNullOrEmpty(q.UserName) || Same(x.Name, q.UserName)).Select(x => new { SETTINGSID = x.Id, SETTINGSNAME = x.Name, SETTINGSVALUE = x.Value }));
            Mobile(app, "PageVisit", (s, q, r) =>
            {
                data.Visits.Add(new Visit { User = s.User.Name, Menu = q.MenuName });
                return Save();
            });
            Mobile(app, "AllYesterdayStats", (s, q, r) => Stats(s, q, r, UserMeasures(s.User), "yesterday", "lastWeek", "sameDayLastWeek"));
            Mobile(app, "AllWeekToDateStats", (s, q, r) => Stats(s, q, r, UserMeasures(s.User), "Last7Days", "Last28Days", "WeekToDate"));
            Mobile(app, "AllMonthToDateStats", (s, q, r) => Stats(s, q, r, UserMeasures(s.User), "Today", "MTDLW"));
            Mobile(app, "YesterdayStatsWIC", (s, q, r) => Stats(s, q, r, data.Measures.Where(m => m.Id <= 3).OrderBy(m => m.Id).ToList(), "yesterday"));
            Mobile(app, "NearTimeTodaysStats", TodaysStats);
            Mobile(app, "AllOutLookForToday_V1", OutlookForToday);
            Mobile(app, "AllSummaryDetails", Summary);
            Mobile(app, "LeagueTableDetails", League);
            Mobile(app, "WhatIfImage", (s, q, r) => data.Measures.Where(m => m.Id <= 3).OrderBy(m => m.Id)
                .Select(m => new { ImageUrl = Img(r, m.Image), MeasureName = L(Lang(q, s), m.Label), MeasureId = m.Id })
                .Concat(new[] { new { ImageUrl = (string)null, MeasureName = s.Company.Currency, MeasureId = 27 } }));
            Mobile(app, "DiaryCategories", (s, q, r) => data.DiaryCategories.Select(x => new { CategoryId = x.Id, CategoryName = Text(x.Name, Lang(q, s)) }));
            Mobile(app, "DiaryComments", (s, q, r) => data.DiaryCategories.Where(x => x.Id.ToString(Inv) == q.CategoryId).SelectMany(x => x.Comments)
                .Select(x => new { CommentId = x.Id, CommentName = Text(x.Name, Lang(q, s)) }));
            Mobile(app, "AddDiary", AddDiary);
            Mobile(app, "StoreZones", (s, q, r) => (NodeFor(s, q.StoreId) == null ? Enumerable.Empty<Zone>() : data.Zones.Where(z => z.Store == q.StoreId))
                .Select((z, i) => new { OrdId = i + 1, ZoneId = z.Id, ZoneCode = z.Code, Zonename = z.Name, NoDataMsg = data.Occupancy.NoData, ShowPage = z.ShowPage }));
            Mobile(app, "OccDashBoard_V1", Occupancy);
        }

        /// <summary>Maps POST /api/Mobile/{route}: checks the UniqueKey/Token headers, reads the body, answers under the data lock.</summary>
        void Mobile(WebApplication app, string route, Func<Session, Req, HttpRequest, object> answer)
        {
            app.MapPost("/api/Mobile/" + route, async (HttpContext c) =>
            {
                Session s;
                if (!tokens.TryGetValue(c.Request.Headers["Token"].ToString(), out s) || !Same(s.Company.Id, c.Request.Headers["UniqueKey"]))
                    return new Status(401, "Invalid Token");
                var q = await Body(c.Request);
                object result;
                lock (data)
                    result = answer(s, q, c.Request);
                return result as IResult ?? (result is string ? Results.Text((string)result) : Results.Json(result, WriteJson));
            });
        }

        IResult Login(HttpContext c)
        {
            // Authorization: Basic base64(user:password:companyId)
            string[] parts = new string[0];
            string auth = c.Request.Headers.Authorization.ToString();
            if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                try { parts = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())).Split(':'); } catch (FormatException) { }
            User user = null;
            if (parts.Length >= 3)
                lock (data)
                    user = data.Users.FirstOrDefault(u => Same(u.Name, parts[0]) && u.Password == string.Join(":", parts.Skip(1).Take(parts.Length - 2)) && Same(u.Company, parts[parts.Length - 1]));
            var company = user == null ? null : data.Companies.FirstOrDefault(x => Same(x.Id, user.Company));
            if (company == null)
                return new Status(401, "Unauthorized");
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = new Session { User = user, Company = company };
            c.Response.Headers["Token"] = token;
            c.Response.Headers["LanguageId"] = user.Language.ToString(Inv);
            return Results.Ok();
        }

        object Stats(Session s, Req q, HttpRequest r, List<Measure> measures, params string[] periods)
        {
            var node = NodeFor(s, q.StoreId);
            if (node == null)
                return new Status(403, "Forbidden");
            int lang = Lang(q, s), id = 1;
            var list = new List<object>();
            foreach (var p in periods)
            {
                var (from, to) = Period(p);
                var sum = data.Sum(node.Id, from, to);
                int order = 1;
                foreach (var m in measures)
                    list.Add(new { Id = id++, measureid = m.Id, measuretype = m.Type, measuretext = L(lang, m.Label), imageurl = Img(r, m.Image), storeid = node.Id, storename = node.Name, showorder = order++, sdate = Day(from), edate = Day(to), name = p, measurevalue = Value(m.Type, sum) });
            }
            return list;
        }

        object TodaysStats(Session s, Req q, HttpRequest r)
        {
            var node = NodeFor(s, q.StoreId);
            if (node == null)
                return new Status(403, "Forbidden");
            DateTime day;
            if (!DateTime.TryParseExact(q.RepDate, "yyyyMMdd", Inv, DateTimeStyles.None, out day))
                day = DateTime.Today;
            var rows = new List<object>();
            int total = 0;
            string last = string.Empty;
            for (int h = data.Figures.Open; h < data.Figures.Open + data.Figures.Hours.Count; h++)
            {
                int traffic = data.Sum(node.Id, day, day, x => x == h).Traffic;
                if (traffic == 0)
                    continue;
                total += traffic;
                last = Hours(h);
                rows.Add(new { time = last, traffic = traffic.ToString(Inv), hourorder = h.ToString(Inv) });
            }
            return new
            {
                nearTimeHeader = new[] { new { lastHour = last, measureName = L(Lang(q, s), "TRAFFIC"), value = total.ToString(Inv), showMenu = 1, hasRows = rows.Count, noDataMessage = L(Lang(q, s), "NOTODAYAVB") } },
                nearTimeMeasure = rows
            };
        }

        /// <summary>Outlook for the day CategoryId days ahead, from the same weekday in as many past weeks as the user's outlook preference says.</summary>
        object OutlookForToday(Session s, Req q, HttpRequest r)
        {
            var node = NodeFor(s, q.StoreId);
            if (node == null)
                return new Status(403, "Forbidden");
            int ahead, lang = Lang(q, s);
            int.TryParse(q.CategoryId, out ahead);
            var target = DateTime.Today.AddDays(Math.Max(0, Math.Min(6, ahead)));
            var outlook = data.Outlooks.FirstOrDefault(o => o.Name == s.User.Outlook) ?? data.Outlooks[0];
            var days = Enumerable.Range(1, outlook.Weeks).Select(w => target.AddDays(-7 * w)).ToList();
            int total = 0, high = -1, low = -1;
            var byHour = new Dictionary<int, (int Traffic, int Transactions)>();
            for (int h = data.Figures.Open; h < data.Figures.Open + data.Figures.Hours.Count; h++)
            {
                int traffic = 0, transactions = 0;
                foreach (var d in days)
                {
                    var x = data.Sum(node.Id, d, d, k => k == h);
                    traffic += x.Traffic;
                    transactions += x.Transactions;
                }
                byHour[h] = (traffic, transactions);
                total += traffic;
                if (high < 0 || traffic > byHour[high].Traffic)
                    high = h;
                if (traffic > 0 && (low < 0 || (double)transactions / traffic < (double)byHour[low].Transactions / byHour[low].Traffic))
                    low = h;
            }
            string range = Day(days.Last()) + " - " + Day(days.First());
            (int Traffic, int Transactions) none = (0, 0);
            var highest = high < 0 ? none : byHour[high];
            var lowest = low < 0 ? none : byHour[low];
            return new[]
            {
                Outlook(1, "TRAFFICOUTLOOKTODAY", ((int)Math.Round((double)total / days.Count)).ToString(Inv), range, string.Empty, r, L(lang, "TRAFFICOUTLOOKTODAY") + " - " + L(lang, target.DayOfWeek.ToString().ToUpperInvariant())),
                Outlook(2, "HIGHESTTRAFFICHOUR", ((int)Math.Round((double)highest.Traffic / days.Count)).ToString(Inv), range, high < 0 ? string.Empty : Hours(high), r, L(lang, "HIGHESTTRAFFICHOUR")),
                Outlook(3, "LOWESTCONVERSIONRATEHOUR", Pct(lowest.Transactions, lowest.Traffic), range, low < 0 ? string.Empty : Hours(low), r, L(lang, "LOWESTCONVERSIONRATEHOUR")),
                Outlook(4, "CORRESPONDENTCONVERSIONHOUR", Pct(highest.Transactions, highest.Traffic), range, high < 0 ? string.Empty : Hours(high), r, L(lang, "CORRESPONDENTCONVERSIONHOUR"))
            };
        }

        static object Outlook(int id, string name, string value, string dates, string hours, HttpRequest r, string text) =>
            new { Id = id, measurename = name, measurevalue = value, daterange = dates, hourrange = hours, ImageUrl = Img(r, name.ToLowerInvariant() + ".png"), rtext = text, extn = false };

        object Summary(Session s, Req q, HttpRequest r)
        {
            var node = NodeFor(s, q.StoreId);
            if (node == null)
                return new Status(403, "Forbidden");
            int lang = Lang(q, s);
            var measures = UserMeasures(s.User);
            var rows = new List<Dictionary<string, string>>();
            foreach (var p in SummaryPeriods)
            {
                var (from, to) = Period(p);
                var sum = data.Sum(node.Id, from, to);
                var row = new Dictionary<string, string> { ["name"] = L(lang, p), ["hourorder"] = (rows.Count + 1).ToString(Inv) };
                for (int i = 0; i < measures.Count; i++)
                    row["measurE" + (i + 1)] = Value(measures[i].Type, sum);
                rows.Add(row);
            }
            var ids = data.Subtree(node.Id).Select(n => n.Id).ToList();
            return new
            {
                summaryHeader = new[] { new { measurename = "comparison", measuretext = L(lang, "comparison") } }
                    .Concat(measures.Select(m => new { measurename = m.Type, measuretext = L(lang, m.Label) })),
                summaryMeasure = rows,
                summarydiary = data.Diary.Where(e => ids.Contains(e.Node)).OrderByDescending(e => e.Date + e.From).Select(e => new
                {
                    fromdate = DiaryDay(e.Date) + " " + e.From,
                    todate = DiaryDay(e.Date) + " " + e.To,
                    commentname = CommentText(e.Comment, lang) + (string.IsNullOrWhiteSpace(e.Notes) ? string.Empty : ": " + e.Notes)
                })
            };
        }

        /// <summary>The stores under the node ranked by conversion rate, for the last 7 days, this week and this month up to RepDate (default yesterday).</summary>
        object League(Session s, Req q, HttpRequest r)
        {
            var node = NodeFor(s, q.StoreId);
            if (node == null)
                return new Status(403, "Forbidden");
            DateTime to;
            if (!DateTime.TryParseExact(q.RepDate, "yyyyMMdd", Inv, DateTimeStyles.None, out to))
                to = DateTime.Today.AddDays(-1);
            var types = new[] { ("last_7_days", to.AddDays(-6)), ("this_week", Monday(to)), ("this_month", new DateTime(to.Year, to.Month, 1)) };
            var rows = new List<object>();
            foreach (var (type, from) in types)
            {
                var ranked = data.StoresUnder(node.Id).Select(n => new { n.Name, Sum = data.Sum(n.Id, from, to) })
                    .OrderByDescending(x => x.Sum.Traffic == 0 ? 0 : (double)x.Sum.Transactions / x.Sum.Traffic).ThenBy(x => x.Name);
                rows.AddRange(ranked.Select((x, i) => new { POSITION = i + 1, STORE = x.Name, CNRATE = Value("ConversionRate", x.Sum), TRAFFIC = Value("Traffic", x.Sum), ATV = Value("ATV_GBP", x.Sum), TYPE = type }));
            }
            var header = new[] { ("POSITION", L(Lang(q, s), "POSITION")), ("STORE", L(Lang(q, s), "STORE")), ("CNRATE", "CN_RATE"), ("TRAFFIC", "COS_COUNT"), ("ATV", "COS_VALUE") };
            return new { leagueHeader = header.Select(h => new { measurename = h.Item1, measuretext = h.Item2 }), leagueMeasure = rows };
        }

        object AddDiary(Session s, Req q, HttpRequest r)
        {
            var node = NodeFor(s, q.EntryHierarchyID);
            DateTime day;
            bool date = DateTime.TryParseExact(q.EntryDate, "dd-MMM-yyyy", Inv, DateTimeStyles.None, out day) || DateTime.TryParse(q.EntryDate, out day);
            if (node == null || !date || !data.DiaryCategories.Any(x => x.Comments.Any(c => c.Id == q.EntryCommentId)))
                return new Status(400, "Bad Request");
            data.Diary.Add(new DiaryEntry { User = s.User.Name, Node = node.Id, Date = Day(day), From = q.FromTicks, To = q.ToTicks, Comment = q.EntryCommentId, Notes = q.EntryNotes });
            return Save();
        }

        /// <summary>Latest occupancy of a zone, its colour against capacity, the readings as bars and the latest change of band.</summary>
        object Occupancy(Session s, Req q, HttpRequest r)
        {
            var node = NodeFor(s, q.StoreId);
            var zone = node == null ? null : data.Zones.FirstOrDefault(z => z.Store == node.Id && z.Code == q.ZoneCode);
            var rules = data.Occupancy;
            if (zone == null || zone.Readings.Count == 0)
                return new
                {
                    occHeader = new[] { new { zoneName = string.Empty, countRefreshed = string.Empty, occupancy = 0, colour = "#FFFFFF", colourId = 0, hierarchyName = node == null ? string.Empty : node.Name, nODATAMESSAGE = rules.NoData, ShowPage = 0 } },
                    occGraph = new object[0],
                    occEvent = new object[0]
                };
            var now = DateTime.Now;
            var latest = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute / rules.Minutes * rules.Minutes, 0);
            int n = zone.Readings.Count, current = zone.Readings[n - 1];
            Func<int, string> at = i => latest.AddMinutes(-rules.Minutes * (n - 1 - i)).ToString("HH:mm", Inv);
            var levels = rules.Levels.OrderBy(l => l.Below).ToList();
            Func<int, OccupancyLevel> band = v => levels.FirstOrDefault(l => 100.0 * v / zone.Capacity < l.Below) ?? levels.Last();
            var events = Enumerable.Range(1, n - 1).Where(i => band(zone.Readings[i]).Id != band(zone.Readings[i - 1]).Id)
                .Select(i => new { eventCreated = at(i), eventMessage = band(zone.Readings[i]).Message, description = band(zone.Readings[i]).Event });
            return new
            {
                occHeader = new[] { new { zoneName = zone.Name, countRefreshed = at(n - 1), occupancy = current, colour = band(current).Colour, colourId = band(current).Id, hierarchyName = node.Name, nODATAMESSAGE = rules.NoData, ShowPage = zone.ShowPage } },
                occGraph = zone.Readings.Select((v, i) => new { sNo = i + 1, occupancy = (float)v, atTime = at(i), barColour = band(v).Colour }),
                occEvent = events.TakeLast(1)
            };
        }

        string Save()
        {
            data.Save(path);
            return "true";
        }

        List<object> Resources(IEnumerable<Language> languages)
        {
            var list = new List<object>();
            foreach (var l in languages)
            {
                Dictionary<string, string> labels;
                if (!data.Labels.TryGetValue(l.Id.ToString(Inv), out labels))
                    continue;
                int i = 0;
                foreach (var kv in labels)
                    list.Add(new { resourceID = l.Id * 10000 + ++i, resourceName = kv.Key, resourceValue = kv.Value, imageURL = (string)null, languageID = l.Id.ToString(Inv) });
            }
            return list;
        }

        /// <summary>The language a request asks for: DescLanguageId, else LanguageId, else the user's.</summary>
        static int Lang(Req q, Session s) => q.DescLanguageId > 0 ? q.DescLanguageId : q.LanguageId > 0 ? q.LanguageId : s.User.Language;

        string L(int lang, string key)
        {
            Dictionary<string, string> labels;
            if (!data.Labels.TryGetValue(lang.ToString(Inv), out labels))
                return key;
            return labels.Where(kv => Same(kv.Key, key)).Select(kv => kv.Value).DefaultIfEmpty(key).First();
        }

        static string Text(Dictionary<string, string> texts, int lang)
        {
            string text;
            return texts.TryGetValue(lang.ToString(Inv), out text) ? text : texts.Values.FirstOrDefault();
        }

        string CommentText(int id, int lang)
        {
            var comment = data.DiaryCategories.SelectMany(x => x.Comments).FirstOrDefault(c => c.Id == id);
            return comment == null ? string.Empty : Text(comment.Name, lang);
        }

        List<Node> Visible(Session s) => data.Subtree(s.User.Root);

        /// <summary>The visible nodes that have a store with occupancy zones at or below them.</summary>
        List<Node> OccVisible(Session s) => Visible(s).Where(n => data.StoresUnder(n.Id).Any(x => data.Zones.Any(z => z.Store == x.Id))).ToList();

        /// <summary>The visible node asked for; 0 means the user's top node.</summary>
        Node NodeFor(Session s, int id) => Visible(s).FirstOrDefault(n => n.Id == (id == 0 ? s.User.Root : id));

        /// <summary>StoreId 0: all the given nodes; else those at or below StoreId.</summary>
        List<Node> Under(List<Node> nodes, int id) => id == 0 ? nodes : data.Subtree(id).Where(nodes.Contains).ToList();

        /// <summary>One node a level from the user's top node down to StoreId (or to the top node when StoreId is not among the nodes).</summary>
        List<Node> ChainTo(List<Node> nodes, Session s, int id) =>
            data.Chain(nodes.Any(n => n.Id == id) ? id : s.User.Root).Where(nodes.Contains).ToList();

        object Store(Node n, Session s, int lang, bool placeholder = false)
        {
            var level = data.LevelOf(n);
            return new { labelText = L(lang, level.Label), hierarchyID = placeholder ? 0 : n.Id, hierarchyName = placeholder ? L(lang, "AllStore") : n.Name, levelID = n.Level, levelOrderID = level.Order, relativeLevel = data.Chain(n.Id).Count - data.Chain(s.User.Root).Count };
        }

        /// <summary>Under a node the user sees (StoreId != 0): one placeholder (hierarchyID 0, named with the one text of the
        /// placeholder labels AllStore, selectStore, LeftNav_Trending_All, strno_stores_found, SELECTALL, SelectHint) for each level below the node's.</summary>
        IEnumerable<object> Placeholders(List<Node> nodes, Session s, Req q)
        {
            var node = nodes.FirstOrDefault(n => n.Id == q.StoreId && q.StoreId != 0);
            return node == null ? Enumerable.Empty<object>() : nodes.Where(n => data.LevelOf(n).Order > data.LevelOf(node).Order).GroupBy(n => n.Level)
                .Select(g => g.First()).OrderBy(n => data.LevelOf(n).Order).Select(n => Store(n, s, Lang(q, s), true)).ToList();
        }

        /// <summary>The user's measures in the user's order, then any the order does not name.</summary>
        List<Measure> UserMeasures(User u)
        {
            var list = Split(u.Measures).Select(id => data.Measures.FirstOrDefault(m => m.Id.ToString(Inv) == id)).Where(m => m != null).Distinct().ToList();
            return list.Concat(data.Measures.Where(m => !list.Contains(m))).ToList();
        }

        List<(Menu Menu, bool On)> UserMenus(User u)
        {
            var list = new List<(Menu Menu, bool On)>();
            foreach (var part in Split(u.Menus))
            {
                var kv = part.Split(':');
                var menu = data.Menus.FirstOrDefault(m => m.Id.ToString(Inv) == kv[0]);
                if (menu != null && !list.Any(x => x.Menu == menu))
                    list.Add((menu, kv.Length < 2 || kv[1] != "0"));
            }
            list.AddRange(data.Menus.Where(m => !list.Any(x => x.Menu == m)).Select(m => (m, true)));
            return list;
        }

        /// <summary>The days of each period name the stats screens filter on, counted from today.</summary>
        public static (DateTime From, DateTime To) Period(string name)
        {
            var today = DateTime.Today;
            var yesterday = today.AddDays(-1);
            var lastWeekDay = today.AddDays(-7);
            switch (name)
            {
                case "yesterday": return (yesterday, yesterday);
                case "lastWeek": return (Monday(today).AddDays(-7), Monday(today).AddDays(-1));
                case "sameDayLastWeek": return (yesterday.AddDays(-7), yesterday.AddDays(-7));
                case "Today": return (new DateTime(today.Year, today.Month, 1), today);
                case "MTDLW": return (new DateTime(lastWeekDay.Year, lastWeekDay.Month, 1), lastWeekDay);
                case "Last7Days": return (today.AddDays(-7), yesterday);
                case "Last28Days": return (today.AddDays(-28), yesterday);
                case "WeekToDate": return (Monday(today), today);
                default: throw new ArgumentException(name);
            }
        }

        static DateTime Monday(DateTime day) => day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));

        /// <summary>A measure's value over summed figures: counts, sales, conversion rate "12.5%" and ATV.</summary>
        public static string Value(string type, (int Traffic, int Transactions, decimal Sales) x)
        {
            switch (type)
            {
                case "Traffic": return x.Traffic.ToString(Inv);
                case "Transactions": return x.Transactions.ToString(Inv);
                case "Sales": return x.Sales.ToString("0.00", Inv);
                case "ConversionRate": return Pct(x.Transactions, x.Traffic);
                default: return (x.Transactions == 0 ? 0m : x.Sales / x.Transactions).ToString("0.00", Inv);
            }
        }

        static string Pct(int part, int whole) => (whole == 0 ? 0.0 : 100.0 * part / whole).ToString("0.0", Inv) + "%";

        static string Day(DateTime day) => day.ToString("yyyy-MM-dd", Inv);

        static string DiaryDay(string day) => DateTime.ParseExact(day, "yyyy-MM-dd", Inv).ToString("dd-MMM-yyyy", Inv);

        static string Hours(int h) => string.Format(Inv, "{0:00}:00 - {1:00}:00", h, h + 1);

        static string Img(HttpRequest r, string name) => name == null ? null : r.Scheme + "://" + r.Host + "/images/" + name;

        static string[] Split(string list) => (list ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static async Task<Req> Body(HttpRequest r)
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<Req>(r.Body, ReadJson) ?? new Req();
            }
            catch (JsonException)
            {
                return new Req();
            }
        }
    }
}
