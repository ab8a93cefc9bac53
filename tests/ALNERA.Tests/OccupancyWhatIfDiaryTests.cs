/*
 * Checks three screens on the device after login against the saved server data: the occupancy
 * dashboard, the What-if calculator and Add diary. Band turns a zone reading into the occupancy
 * level it falls in. AssertZone uses Band to derive the expected count, colours, chart bars and
 * latest event of a zone, so each dashboard step is checked against data rather than fixed text.
 * PickStore drives the store filter's picker by finding the row index of a store name in the
 * screen text. L looks labels up in the language of the current session, so its results depend on
 * calling it after login.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ALNERA.Services;
using AlneraServer;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>Occupancy dashboard, What-if calculator and Add diary, on the device from login.</summary>
    [Collection(ServerCollection.Name)]
    public class OccupancyWhatIfDiaryTests : DeviceTests
    {
        public OccupancyWhatIfDiaryTests(ServerFixture server) : base(server) { }

        /// <summary>A label as the server holds it in the language the app shows.</summary>
        string L(string key)
        {
            // AppSession.SelectedLanguageID is read at each call, so the label follows the
            // language of whichever session is current.
            return server.Label(key, AppSession.SelectedLanguageID);
        }

        /// <summary>The band of a reading against the zone's capacity, as the data defines the bands.</summary>
        static OccupancyLevel Band(Data data, Zone zone, int value)
        {
            // Levels are sorted by their Below threshold, so the first match found is the lowest
            // band the reading falls under.
            var levels = data.Occupancy.Levels.OrderBy(l => l.Below).ToList();
            // The reading is taken as a percentage of capacity, and one at or above every
            // threshold falls in the last band. Example: 45 in a zone of capacity 60 is 75
            // percent, which with thresholds 50, 80 and 100 gives the band below 80. With capacity
            // zero the percentage is infinite or NaN, no comparison holds, and the last band is
            // returned.
            return levels.FirstOrDefault(l => 100.0 * value / zone.Capacity < l.Below) ?? levels.Last();
        }

        /// <summary>Checks that the screen shows the zone: count, colour, names, bars and the icon of its latest event.</summary>
        void AssertZone(string screen, Data data, Zone zone)
        {
            // The current count is the zone's last reading.
            int current = zone.Readings.Last();
            string colour = Band(data, zone, current).Colour;
            Assert.Contains("occupancy_value TextView \"" + current + "\"", screen);
            Assert.Contains("last_hour_traffic TextView \"" + data.Node(zone.Store).Name + ", " + zone.Name + "\"", screen);
            // The expected circle colour is the band colour without its leading hash, prefixed
            // with opaque alpha ff and lower-cased, so #00FF00 is expected as #ff00ff00.
            Assert.Contains("imgCircle1 ImageView bg #ff" + colour.Substring(1).ToLowerInvariant(), screen);
            // Takes the rest of the chart line after "bars: "; the next line pulls each "=value
            // colour" pair in order and compares the pairs with every reading and its band.
            string bars = Regex.Match(screen, "chartView ChartView bars: (.*)").Groups[1].Value;
            Assert.Equal(zone.Readings.Select(v => "=" + v + " " + Band(data, zone, v).Colour), Regex.Matches(bars, @"=\d+ #\w+").Select(m => m.Value));
            // Finds the last reading whose band differs from the band of the reading before it,
            // which is where the zone entered its current band. Example: readings 10, 40, 70 and
            // 75 in bands A, A, B and B give index 2 and band B. Last throws if the band never
            // changes, so each zone checked needs readings that cross a band.
            var change = Enumerable.Range(1, zone.Readings.Count - 1).Last(i => Band(data, zone, zone.Readings[i]).Id != Band(data, zone, zone.Readings[i - 1]).Id);
            var entered = Band(data, zone, zone.Readings[change]);
            Assert.Contains("imgExclm ImageView image " + entered.Event.ToLowerInvariant(), screen);
            Assert.Contains("event_desc1 TextView \"" + entered.Message + "\"", screen);
        }

        [Fact]
        public void OccupancyShowsFirstZoneMovesBetweenZonesAndTogglesBarValues()
        {
            // Logs in as leeds; the zones checked are those of node 11 in data order, and the
            // dashboard should show them first to last.
            Login("leeds", "leeds1");
            var data = server.SavedData();
            var zones = data.Zones.Where(z => z.Store == 11).ToList();

            string screen = device.Run("drawer " + L("OCCUPANSIAPP"));
            AssertZone(screen, data, zones[0]);
            // The first zone shows only a right arrow, and once zones[1] is reached the right
            // arrow is gone too, so the dashboard shows two zones for this store.
            Assert.DoesNotContain("imgLeftArrow", screen);
            Assert.Contains("imgRightArrow ImageView", screen);

            screen = device.Run("tap imgRightArrow");
            AssertZone(screen, data, zones[1]);
            Assert.DoesNotContain("imgRightArrow", screen);

            // Swiping right goes back one zone and swiping left goes forward one, the same moves
            // as the arrows.
            AssertZone(device.Run("swipe parentLayout right"), data, zones[0]);
            AssertZone(device.Run("swipe parentLayout left"), data, zones[1]);
            AssertZone(device.Run("tap imgLeftArrow"), data, zones[0]);

            // A tap on the chart adds each bar's value in brackets, which is checked on the last
            // bar; a second tap hides the values again.
            screen = device.Run("tap chartView");
            Assert.Contains("=" + zones[0].Readings.Last() + " " + Band(data, zones[0], zones[0].Readings.Last()).Colour + " [" + zones[0].Readings.Last() + "]", screen);
            screen = device.Run("tap chartView");
            Assert.DoesNotContain("[" + zones[0].Readings.Last() + "]", screen);
        }

        [Fact]
        public void OccupancyRefreshAndPeriodicRefreshReadTheServerAgain()
        {
            // Ends the session on the server while the dashboard is open; the refresh button then
            // reads the server again, gets the token refused and shows session expired.
            Login("leeds", "leeds1");
            device.Run("drawer " + L("OCCUPANSIAPP"));
            new ALNERAService().Logout(AppSession.User).Wait();
            Assert.Contains(L("lblsessionexpire"), device.Run("tap refreshBtn"));

            Login("leeds", "leeds1");
            string screen = device.Run("drawer " + L("OCCUPANSIAPP"));
            // Second case: same logout but no tap. Nothing shows at once; after the device wait of
            // 16000 the periodic refresh has run into the refused token.
            new ALNERAService().Logout(AppSession.User).Wait();
            Assert.DoesNotContain(L("lblsessionexpire"), screen);
            Assert.Contains(L("lblsessionexpire"), device.Run("wait 16000"));
        }

        [Fact]
        public void OccupancyWithoutZonesShowsNoDataAndStoreFilterLoadsPickedStoresZones()
        {
            // The dashboard for the manager's store should show the configured no-data text and no
            // count.
            Login("manager", "manager1");
            var data = server.SavedData();
            string screen = device.Run("drawer " + L("OCCUPANSIAPP"));
            Assert.Contains("nodatamsg TextView \"" + data.Occupancy.NoData + "\"", screen);
            Assert.DoesNotContain("occupancy_value", screen);

            // The filter is used twice. Picking node 11 loads its first zone; after moving right,
            // picking node 13 starts again from its first zone, and the missing right arrow shows
            // that node 13 has a single zone.
            device.Run("tap btnFilter");
            PickStore(data.Node(11).Name);
            AssertZone(device.Screen(), data, data.Zones.First(z => z.Store == 11));
            device.Run("tap imgRightArrow");
            PickStore(data.Node(13).Name);
            screen = device.Screen();
            AssertZone(screen, data, data.Zones.First(z => z.Store == 13));
            Assert.DoesNotContain("imgRightArrow", screen);
        }

        void PickStore(string name)
        {
            // Opens the picker of the filter list's third row and takes the bracketed row index
            // from the line whose radioTV holds the store name.
            string screen = device.Run("item recyclerView 2");
            string index = Regex.Match(screen, @"\[(\d+)\][^\n]*radioTV """ + Regex.Escape(name) + "\"").Groups[1].Value;
            device.Run("item recyclerViewPicker " + index);
            device.Run("tap btnDone");
        }

        [Fact]
        public void WhatIfFillsYesterdayResetsTodayAndRecalculatesFilteredValues()
        {
            // The three field labels come from the measures with ids 1 to 3, and sales starts at
            // zero in the company's currency.
            Login("leeds", "leeds1");
            var data = server.SavedData();
            string currency = data.Companies.First(c => c.Id == Company).Currency;
            string screen = device.Run("drawer " + L("WHATIFCALCULATOR"));
            for (int id = 1; id <= 3; id++)
                Assert.Contains("tv" + id + " TextView \"" + L(data.Measures.First(m => m.Id == id).Label) + "\"", screen);
            Assert.Contains("topTv1 TextView \"" + currency + " 0.00\"", screen);

            var yesterday = DateTime.Today.AddDays(-1);
            var sum = data.Sum(11, yesterday, yesterday);
            // The expected field values are Server.Value of each measure type applied to node 11's
            // sum for yesterday, with any percent sign removed as the calculator fields show them.
            var values = data.Measures.Where(m => m.Id <= 3).OrderBy(m => m.Id).Select(m => Server.Value(m.Type, sum).Replace("%", "")).ToArray();
            screen = device.Run("tap yesterday");
            for (int i = 0; i < 3; i++)
                Assert.Contains("edtValue" + (i + 1) + " Button \"" + values[i] + "\"", screen);
            // Sales is the first value times the second as a percentage times the third, rounded
            // to two places, with each value parsed in the invariant culture. Example: 200, 25 and
            // 10 give 200 * 25 / 100 * 10 = 500.00.
            double sales = Math.Round(double.Parse(values[0], CultureInfo.InvariantCulture) * double.Parse(values[1], CultureInfo.InvariantCulture) / 100 * double.Parse(values[2], CultureInfo.InvariantCulture), 2);
            Assert.Contains("topTv1 TextView \"" + currency + " " + string.Format("{0:0.00}", sales) + "\"", screen);
            Assert.Contains("dayFooterValue TextView \"" + yesterday.ToString("dd-MMM-yyyy") + "\"", screen);

            // Today sets the fields back to 0 and sales back to 0.00.
            screen = device.Run("tap today");
            Assert.Contains("edtValue1 Button \"0\"", screen);
            Assert.Contains("topTv1 TextView \"" + currency + " 0.00\"", screen);

            // Tapping a field opens an entry dialog titled with that measure's label.
            Assert.Contains("-- dialog title \"" + L(data.Measures.First(m => m.Id == 1).Label) + "\" message \"" + L("PLEASEENTERAVALUE") + "\"", device.Run("tap edtValue1"));
            // Input is limited as it is typed: 1000.5 shows as 10005, 25.55 as 25.5 and 1234.5678
            // as 1234.56, and those shown values are the ones used.
            Assert.Contains("EditText \"10005\"", device.Run("type dialog 1000.5"));
            device.Run("dialog Ok");
            device.Run("tap edtValue2");
            Assert.Contains("EditText \"25.5\"", device.Run("type dialog 25.55"));
            device.Run("dialog Ok");
            device.Run("tap edtValue3");
            Assert.Contains("EditText \"1234.56\"", device.Run("type dialog 1234.5678"));
            screen = device.Run("dialog Ok");
            // With these entries sales is 10005 * 0.255 * 1234.56, about 3149702.06.
            Assert.Contains("topTv1 TextView \"" + currency + " " + string.Format("{0:0.00}", Math.Round(10005 * 0.255 * 1234.56, 2)) + "\"", screen);

            device.Run("tap edtValue2");
            device.Run("type dialog 100.5");
            screen = device.Run("dialog Ok");
            // A percentage above 100 is refused with the between-0-and-100 message, and both the
            // field and sales drop to zero instead of keeping 25.5.
            Assert.Contains(L("ENTERBETWEEN0_100"), screen);
            Assert.Contains("edtValue2 Button \"0\"", screen);
            Assert.Contains("topTv1 TextView \"" + currency + " 0.00\"", screen);
            device.Run("dialog OK");
            device.Run("tap edtValue1");
            device.Run("type dialog -5");
            screen = device.Run("dialog Ok");
            // A negative first value is refused as invalid, but the field keeps its earlier 10005.
            Assert.Contains(L("INVALIDVALUE"), screen);
            Assert.Contains("edtValue1 Button \"10005\"", screen);

            // a device whose locale writes decimals with a comma reads the values the same way
            device.Run("dialog OK");
            // Sets the current culture to de-DE from a posted callback, so decimals are written
            // with a comma from here on.
            new global::Android.OS.Handler().PostDelayed(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"), 0);
            device.Run("tap edtValue2");
            device.Run("type dialog 25,5");
            screen = device.Run("dialog Ok");
            Assert.DoesNotContain(L("ENTERBETWEEN0_100"), screen);
            // The expected sales is formatted with de-DE as well, so the same product is shown
            // with a comma before the cents and the 25,5 entry is accepted.
            Assert.Contains("topTv1 TextView \"" + currency + " " + Math.Round(10005 * 0.255 * 1234.56, 2).ToString("0.00", new CultureInfo("de-DE")) + "\"", screen);
        }

        [Fact]
        public void AddDiaryValidatesEntryThenSavesItForTheSummary()
        {
            // For leeds the date defaults to yesterday and the store to node 11.
            Login("leeds", "leeds1");
            var data = server.SavedData();
            string lang = AppSession.User.LanguageId.ToString();
            string select = L("FIX_Category_Select");
            string screen = device.Run("drawer " + L("ADDADIARYCOMMENT"));
            Assert.Contains("dateSelectionButton TextView \"" + DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy") + "\"", screen);
            Assert.Contains("storeTv TextView \"" + data.Node(11).Name + "\"", screen);

            device.Run("tap fromTime");
            Assert.Contains("fromTime EditText \"14:30\"", device.Run("time 14:30"));
            // The rules are checked one at a time: missing to time, then a to time before the from
            // time, then missing category and comment. The comment list does not open before a
            // category is chosen.
            Assert.Contains(L("EMesg_Diary_FromTime_Mandatory"), device.Run("tap addButton"));
            device.Run("dialog OK");
            device.Run("tap toTime");
            device.Run("time 09:15");
            Assert.Contains(L("EMesg_Diary_Enter_Time_difference"), device.Run("tap addButton"));
            device.Run("dialog OK");
            device.Run("tap toTime");
            device.Run("time 16:45");
            Assert.Contains(L("EMesg_Diary_Enter_AllFields"), device.Run("tap addButton"));
            device.Run("dialog OK");
            Assert.Contains("Select Category", device.Run("tap commentLayout"));
            device.Run("dialog OK");

            // The second category and its second comment are used; picker rows follow data order
            // and show names in the user's language id.
            var category = data.DiaryCategories[1];
            var comment = category.Comments[1];
            screen = device.Run("tap categoryLayout");
            foreach (var c in data.DiaryCategories)
                Assert.Contains("radioTV \"" + c.Name[lang] + "\"", screen);
            device.Run("item mpickerList 1");
            Assert.Contains("categoryTv TextView \"" + category.Name[lang] + "\"", device.Run("tap pickerDone"));
            Assert.Contains(L("EMesg_Diary_Enter_AllFields"), device.Run("tap addButton"));
            device.Run("dialog OK");
            screen = device.Run("tap commentLayout");
            foreach (var c in category.Comments)
                Assert.Contains("radioTV \"" + c.Name[lang] + "\"", screen);
            device.Run("item mpickerList 1");
            Assert.Contains("commentTv TextView \"" + comment.Name[lang] + "\"", device.Run("tap pickerDone"));
            // another category's comments: the comment shown is no longer chosen
            device.Run("tap categoryLayout");
            // Choosing category 0 resets the comment to the select label; category 1 and comment 1
            // are then chosen again for the save.
            device.Run("item mpickerList 0");
            Assert.Contains("commentTv TextView \"" + select + "\"", device.Run("tap pickerDone"));
            device.Run("tap categoryLayout");
            device.Run("item mpickerList 1");
            device.Run("tap pickerDone");
            device.Run("tap commentLayout");
            device.Run("item mpickerList 1");
            device.Run("tap pickerDone");
            // A note containing markup is refused with the invalid note message before a plain
            // note is saved.
            device.Run("type addText <b>late</b>");
            Assert.Contains(L("DA_InvalidNote"), device.Run("tap addButton"));
            device.Run("dialog OK");

            // A random suffix makes the note unique, so Single finds just this entry even when
            // earlier runs left notes in the same data.
            string note = "Two staff off sick " + Guid.NewGuid().ToString("N").Substring(0, 6);
            device.Run("type addText " + note);
            screen = device.Run("tap addButton");
            // After a successful save the form is cleared back to the select label and empty
            // fields.
            Assert.Contains(L("EMesg_DiaryAdded"), screen);
            Assert.Contains("categoryTv TextView \"" + select + "\"", screen);
            Assert.Contains("fromTime EditText \"\"", screen);
            Assert.Contains("addText EditText \"\"", screen);
            var saved = server.SavedData().Diary.Single(d => d.Notes == note);
            // The saved entry holds node 11, the two times typed and the id of the chosen comment;
            // the category is checked only through that comment.
            Assert.Equal(new object[] { 11, "14:30", "16:45", comment.Id }, new object[] { saved.Node, saved.From, saved.To, saved.Comment });

            device.Run("dialog OK");
            // The Summary screen then shows the new note.
            Assert.Contains(note, device.Run("drawer " + L("SUMMARY")));
        }
    }
}
