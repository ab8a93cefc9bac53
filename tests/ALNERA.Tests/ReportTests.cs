/*
 * Drives the device app through each report screen against the in-process replacement server and
 * checks what it shows against figures recomputed from the server's saved data file. Each test
 * logs in, opens a screen through the drawer, picks a level and an item in the filter pickers,
 * then reads named views from the returned screen text with Shown. Expected and AssertMeasures
 * turn a node, a period name and a measure order into the values of the screen's three measure
 * slots. Because both use Data.Sum and Server.Value, the test's numbers and the server's come from
 * the same routines. The two tests that need other data go through WithServer with a change that
 * is applied before their server starts.
 */
using System;
using System.Globalization;
using System.Linq;
using AlneraServer;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>The report screens on the device show the server's figures for the store picked through the filter (issue 5).</summary>
    [Collection(ServerCollection.Name)]
    public class ReportTests : DeviceTests
    {
        /// <summary>
        /// Passes the collection's shared server fixture on to the device base class.
        /// </summary>
        public ReportTests(ServerFixture server) : base(server) { }

        /// <summary>Each measure in the given order (else the manager's) over the period, summed from the data.</summary>
        string[] Expected(int node, string period, string order = null)
        {
            // Reloads the data file on every call instead of caching it, so the sums match what
            // the running server holds at that moment.
            Data data = server.SavedData();
            // Server.Period turns the period name into the same from/to dates the server uses, so
            // a change to a period's definition moves both sides together.
            var (from, to) = Server.Period(period);
            var sum = data.Sum(node, from, to);
            // Splits the comma list of measure ids, e.g. "4,1,5,2,3", looks up each id's Type and
            // formats the period sum with Server.Value, giving one string per id in that order.
            // Single throws if an id is absent or repeated in Measures, or if there is not exactly
            // one user named manager.
            return (order ?? data.Users.Single(u => u.Name == "manager").Measures).Split(',').Select(id => Server.Value(data.Measures.Single(m => m.Id.ToString() == id).Type, sum)).ToArray();
        }

        void AssertMeasures(string screen, params string[] values)
        {
            // Only as many slots as values are checked, e.g. two values compare tvvalue1 and
            // tvvalue2. The sequence comparison is ordered, and string.Empty checks that a slot is
            // blank.
            Assert.Equal(values, new[] { "tvvalue1", "tvvalue2", "tvvalue3" }.Take(values.Length).Select(id => Shown(screen, id)));
        }

        [Fact]
        public void OutlookShowsThePickedStoreMovesOverDaysAndKeepsTheStoreAfterRestart()
        {
            Data data = server.SavedData();
            Assert.Contains("== OutlookforTodayActivity ==", Login("manager", "manager1"));
            device.Run("tap btnFilter");
            // The first pick sets the region (level 1). The second chooses a store within it, and
            // that second screen is the one checked.
            Pick("recyclerView", 1, "recyclerViewPicker", 2, "btnDone");
            string screen = Pick("recyclerView", 2, "recyclerViewPicker", 1, "btnDone");
            Assert.Equal("Bristol Broadmead", Shown(screen, "tvLocationFooterValue"));

            // Today's outlook: the same weekday of the last four weeks (the user's FOURWEEKS), averaged.
            var days = Enumerable.Range(1, 4).Select(w => DateTime.Today.AddDays(-7 * w)).ToList();
            // One entry per opening hour, from Figures.Open for Hours.Count hours, e.g. Open 9
            // with 10 hours gives 9 to 18. Each entry holds that hour's traffic summed over the
            // four days, so dividing by 4 averages it.
            var hours = Enumerable.Range(data.Figures.Open, data.Figures.Hours.Count)
                .Select(h => (h, traffic: days.Sum(d => data.Sum(13, d, d, x => x == h).Traffic))).ToList();
            // OrderByDescending is stable, so if two hours tie for the most traffic the earlier
            // hour is taken.
            var busiest = hours.OrderByDescending(x => x.traffic).First();
            // Math.Round on a double rounds halves to even, e.g. 10.5 becomes 10. The screen must
            // round the same way.
            Assert.Equal(Math.Round(hours.Sum(x => x.traffic) / 4.0).ToString(), Shown(screen, "topValue"));
            Assert.Equal(Math.Round(busiest.traffic / 4.0).ToString(), Shown(screen, "bottomValue"));
            Assert.StartsWith(busiest.h.ToString("00") + ":00", Shown(screen, "bottomTimeView"));
            // Each tap on middleImageView moves to the next middle text, so these taps must stay
            // in this order.
            Assert.Equal(data.Labels["1"]["CORRESPONDENTCONVERSIONHOUR"], Shown(device.Run("tap middleImageView"), "middleText"));
            // a device whose locale writes decimals with a comma still reads the server's rates
            new global::Android.OS.Handler().PostDelayed(() => CultureInfo.CurrentCulture = new CultureInfo("fr-FR"), 0);
            Assert.Equal(data.Labels["1"]["LOWESTCONVERSIONRATEHOUR"], Shown(device.Run("tap middleImageView"), "middleText"));
            Assert.Equal(data.Labels["1"]["TRAFFICOUTLOOKTODAY"], Shown(device.Run("tap bottomImageView"), "bottomText"));

            // Back from today wraps to the sixth day ahead.
            screen = device.Run("tap moveLeftButton");
            // Six days ahead of today, e.g. on a Monday the title ends with Sunday's label. The
            // key is the English weekday name in capitals.
            Assert.EndsWith(data.Labels["1"][DateTime.Today.AddDays(6).DayOfWeek.ToString().ToUpperInvariant()], Shown(screen, "topText"));

            // Starts the app again on the same device data directory. The footer after the fresh
            // login must still name the store picked before the restart.
            Start(device.DataDir);
            device.Run("type login_UserNameEditText manager");
            device.Run("type login_PasswordEditText manager1");
            Assert.Equal("Bristol Broadmead", Shown(device.Run("tap loginBtn"), "tvLocationFooterValue"));

            // The placeholder (first item) at store level keeps the region picked above it.
            device.Run("tap btnFilter");
            // Item 1 at level 1 is the region node 2. Item 0 at level 2 is then the placeholder,
            // so the footer names node 2 and the top value is node 2's whole-day traffic averaged
            // over the four weeks.
            Pick("recyclerView", 1, "recyclerViewPicker", 1, "btnDone");
            screen = Pick("recyclerView", 2, "recyclerViewPicker", 0, "btnDone");
            Assert.Equal(data.Node(2).Name, Shown(screen, "tvLocationFooterValue"));
            Assert.Equal(Math.Round(days.Sum(d => data.Sum(2, d, d).Traffic) / 4.0).ToString(), Shown(screen, "topValue"));
        }

        [Fact]
        public void YesterdaysStatsShowEachTabForTwoPickedStores()
        {
            Data data = server.SavedData();
            Login("manager", "manager1");
            device.Run("drawer Yesterday's Stats");
            device.Run("tap filterButton");
            string screen = Pick("my_recycler_view", 1, "pickerRecyclerView", 1, "filterDoneButton");
            Assert.Equal("North", Shown(screen, "locationValueTv"));
            // Expected returns all of the manager's measures, and Take(3) keeps the first three
            // that fit on the screen.
            AssertMeasures(screen, Expected(2, "yesterday").Take(3).ToArray());
            Assert.Equal(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), Shown(screen, "datevalueTv"));
            Assert.Equal(data.Labels["1"][DateTime.Today.AddDays(-1).DayOfWeek.ToString().ToUpperInvariant()], Shown(screen, "dayValueTv"));
            // The screen text must list image1 with a bitmap set.
            Assert.Contains("image1 ImageView image bitmap", screen);

            // Picking at level 2 after level 1 replaces the region with one of its stores, node
            // 12.
            screen = Pick("my_recycler_view", 2, "pickerRecyclerView", 2, "filterDoneButton");
            Assert.Equal("York Parliament Street", Shown(screen, "locationValueTv"));
            AssertMeasures(screen, Expected(12, "yesterday").Take(3).ToArray());
            screen = device.Run("tap lastWeekButton");
            AssertMeasures(screen, Expected(12, "lastWeek").Take(3).ToArray());
            var (from, to) = Server.Period("lastWeek");
            // Comparison periods show their range as "from vs to", both in yyyy-MM-dd.
            Assert.Equal(from.ToString("yyyy-MM-dd") + " vs " + to.ToString("yyyy-MM-dd"), Shown(screen, "datevalueTv"));
            AssertMeasures(device.Run("tap thisDayButton"), Expected(12, "sameDayLastWeek").Take(3).ToArray());
        }

        [Fact]
        public void WeekToDatePagesTheUsersMeasuresInTheirOrder()
        {
            WithServer(data =>
            {
                var manager = data.Users.Single(u => u.Name == "manager");
                // Runs before the second server starts, so that server serves the manager five
                // measures in this order.
                manager.Measures = "4,1,5,2,3";
                manager.MeasureCount = 5;
            }, path =>
            {
                Login("manager", "manager1");
                device.Run("drawer Week to Date");
                device.Run("tap filterTopBtnButton");
                string screen = Pick("driveListView", 1, "pickerListView", 2, "pickerDone");
                Assert.Equal("South", Shown(screen, "locationvalue"));
                // Passing the same order to Expected keeps the test's order equal to the changed
                // data. The default would read the manager from the shared server's file, which
                // holds the original order.
                var expected = Expected(3, "Last7Days", "4,1,5,2,3");
                AssertMeasures(screen, expected.Take(3).ToArray());
                Assert.Equal("Transactions", Shown(screen, "tvheading1"));
                screen = device.Run("swipe parentFrameLayout up");
                // Swiping up shows the second page: measures four and five of the five, and a
                // blank third slot.
                AssertMeasures(screen, expected[3], expected[4], string.Empty);
                // With only two measures on this page, the third slot's image is not drawn.
                Assert.DoesNotContain("imageView3 ImageView image", screen);

                // Picking another store keeps the second page, so only the last two measures
                // (Skip(3)) are expected.
                screen = Pick("driveListView", 2, "pickerListView", 2, "pickerDone");
                Assert.Equal("Bath Milsom Street", Shown(screen, "locationvalue"));
                AssertMeasures(screen, Expected(14, "Last7Days", "4,1,5,2,3").Skip(3).ToArray());
                screen = device.Run("tap topbutton3");
                AssertMeasures(screen, Expected(14, "WeekToDate", "4,1,5,2,3").Skip(3).ToArray());
                var (from, to) = Server.Period("WeekToDate");
                Assert.Equal(from.ToString("yyyy-MM-dd") + " vs " + to.ToString("yyyy-MM-dd"), Shown(screen, "datevalue"));
                // Swiping down goes back to the first page of the same week-to-date figures.
                AssertMeasures(device.Run("swipe parentFrameLayout down"), Expected(14, "WeekToDate", "4,1,5,2,3").Take(3).ToArray());

                // a store that cannot be loaded is not kept as the store of the session
                device.Run("tap filterTopBtnButton");
                device.Run("item driveListView 1");
                device.Run("item pickerListView 1");
                // The done tap runs through Offline. Another screen must then still show the last
                // store that loaded.
                Offline("tap pickerDone");
                Assert.Equal("Bath Milsom Street", Shown(device.Run("drawer Yesterday's Stats"), "locationValueTv"));
            });
        }

        [Fact]
        public void MonthToDateShowsTodayAndLastWeekForTwoPickedStores()
        {
            Login("manager", "manager1");
            device.Run("drawer Month to Date");
            device.Run("tap btnFilter");
            string screen = Pick("scorecard_recyclerView", 1, "picker_recyclerView", 1, "pickerDone");
            Assert.Equal("North", Shown(screen, "location_valueTv"));
            AssertMeasures(screen, Expected(2, "Today").Take(3).ToArray());
            // Picking at level 2 narrows from region node 2 to its store node 11.
            screen = Pick("scorecard_recyclerView", 2, "picker_recyclerView", 1, "pickerDone");
            Assert.Equal("Leeds Briggate", Shown(screen, "location_valueTv"));
            AssertMeasures(screen, Expected(11, "Today").Take(3).ToArray());
            // topbutton2 switches the figures to the MTDLW period, whose from/to dates are shown
            // below.
            screen = device.Run("tap topbutton2");
            AssertMeasures(screen, Expected(11, "MTDLW").Take(3).ToArray());
            var (from, to) = Server.Period("MTDLW");
            Assert.Equal(from.ToString("yyyy-MM-dd") + " vs " + to.ToString("yyyy-MM-dd"), Shown(screen, "date_valueTv"));
        }

        [Fact]
        public void TodaysStatsShowTheHoursSoFarOfThePickedStore()
        {
            Data data = server.SavedData();
            Login("manager", "manager1");
            device.Run("drawer Today's Stats");
            device.Run("tap btnFilter");
            string screen = Pick("recyclerView", 2, "recyclerViewPicker", 4, "btnDone");
            Assert.Equal("Bath Milsom Street", Shown(screen, "tvLocationFooterValue"));
            // Only hours that have ended count: those before the current hour, e.g. at 14:20 with
            // Open 9 they are 9 to 13.
            var hours = Enumerable.Range(data.Figures.Open, data.Figures.Hours.Count).Where(h => h < DateTime.Now.Hour).ToList();
            // At or before the first opening hour nothing has ended, so the screen must show the
            // no-data label and the rest is skipped.
            if (hours.Count == 0)
            {
                Assert.Equal(data.Labels["1"]["NOTODAYAVB"], Shown(screen, "noDataMessageLbl"));
                return;
            }
            screen = device.Run("tap refreshButton");
            Assert.Equal(data.Sum(14, DateTime.Today, DateTime.Today).Traffic.ToString(), Shown(screen, "trafficTopMeasureValue"));
            // The latest band is the last ended hour, e.g. 13 gives "13:00 - 14:00".
            Assert.EndsWith(string.Format("{0:00}:00 - {1:00}:00", hours.Last(), hours.Last() + 1), Shown(screen, "trafficMeasureHour"));
            foreach (int h in hours)
                Assert.Contains(string.Format("\"{0:00}:00 - {1:00}:00\", fragment_todaystats_label3 \"{2}\"", h, h + 1, data.Sum(14, DateTime.Today, DateTime.Today, x => x == h).Traffic), screen);
        }

        [Fact]
        public void StoreWithoutFiguresShowsTheNoDataMessages()
        {
            // Node 15 is added as a store (level 3) under node 2, with no figures of its own.
            WithServer(data => data.Nodes.Add(new Node { Id = 15, Name = "Harrogate James Street", Parent = 2, Level = 3 }), path =>
            {
                Data data = server.SavedData();
                Login("manager", "manager1");
                device.Run("tap btnFilter");
                Pick("recyclerView", 1, "recyclerViewPicker", 1, "btnDone");
                string screen = Pick("recyclerView", 2, "recyclerViewPicker", 3, "btnDone");
                Assert.Equal("Harrogate James Street", Shown(screen, "tvLocationFooterValue"));
                Assert.Equal(data.Labels["1"]["NOCONVERSIONDATAISAVAILABLE"], Shown(screen, "middleText"));
                screen = device.Run("drawer Today's Stats");
                Assert.Equal(data.Labels["1"]["NOTODAYAVB"], Shown(screen, "noDataMessageLbl"));
                // With no figures today the traffic header view is not drawn at all.
                Assert.DoesNotContain("trafficTopMeasureValue", screen);
            });
        }
    }
}
