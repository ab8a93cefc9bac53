/*
 * Drives the app on a device through text commands, where each device.Run returns a screen dump,
 * and checks the Summary and League Table screens and their e-mailed .xls files against figures
 * computed from the server's saved data. Test setup goes through ALNERAService: measure choices
 * and diary entries are written before logging in, and the Summary test puts the manager's
 * measures back in a finally block. Items splits a dump into per-item quoted texts. Sheet finds
 * the attached workbook in the device's data folder, and Cell and Row read it back so sheet rows
 * can be compared with screen rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ALNERA.Services;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using Srv = AlneraServer;

namespace ALNERA.Tests
{
    /// <summary>Summary and League table, and their .xls e-mails, on the device after logging in as manager.</summary>
    [Collection(ServerCollection.Name)]
    public class SummaryLeagueTests : DeviceTests
    {
        /// <summary>
        /// The Summary rows are expected in this order, and each key is used both as a label key
        /// and as a Srv.Server.Period name.
        /// </summary>
        static readonly string[] Periods = { "yesterday", "sameDayLastWeek", "lastWeek", "WeekToDate", "Last7Days", "Last28Days" };
        readonly ALNERAService service = new ALNERAService();
        /// <summary>
        /// Saved server data read once per test class instance; every expected figure below is
        /// computed from it.
        /// </summary>
        readonly Srv.Data data;

        public SummaryLeagueTests(ServerFixture server) : base(server)
        {
            data = server.SavedData();
        }

        [Fact]
        public void SummaryShowsTheChosenMeasuresAndDiaryOfTheFooterStore()
        {
            var user = server.ServiceLogin("manager");
            var saved = data.Users.Single(u => u.Name == "manager");
            try
            {
                // Saves the measure order 5,2,1,3,4 with a count of 4, so the screen should show
                // the first four ids, in that order.
                Assert.True(service.SaveMeasures(user, "5,2,1,3,4").Result.IsValid);
                service.AddPreferredSelectedMeasure(user, 4).Wait();
                var measures = new[] { 5, 2, 1, 3 }.Select(id => data.Measures.Single(m => m.Id == id)).ToList();
                // The diary entry is written before logging in, so the app loads it together with
                // the rest of its data.
                string note = AddDiary(user, 12);
                Login("manager", "manager1");

                string screen = device.Run("drawer Summary");
                string store = Shown(screen, "tvlocationname");
                Assert.Equal(server.Label("measure") + " - " + store + " - " + DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy"), Shown(screen, "tvtitle"));
                Assert.Equal(measures.Select(m => server.Label(m.Label)), Items(screen, "recycler_view").Select(i => i.Single()));
                AssertSummaryRows(screen, store, measures);

                device.Run("tap btnFilter");
                screen = device.Run("item recyclerView 2");
                device.Run("item recyclerViewPicker " + Items(screen, "recyclerViewPicker").FindIndex(i => i.Contains("York Parliament Street")));
                screen = device.Run("tap btnDone");
                Assert.Equal("York Parliament Street", Shown(screen, "tvlocationname"));
                AssertSummaryRows(screen, "York Parliament Street", measures);
                // Single fails unless exactly one diary line ends with this run's unique note.
                var comment = Items(screen, "commentsrecyclerView").Single(i => i[2].EndsWith(note));
                Assert.StartsWith(DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), comment[0]);
                // Id 11 is the EntryCommentId written by AddDiary.
                Assert.Equal(CommentText(11) + ": " + note, comment[2]);
            }
            finally
            {
                // Restores the manager's stored measures and count even when an assertion failed,
                // so later tests see the saved settings.
                service.SaveMeasures(user, saved.Measures).Wait();
                service.AddPreferredSelectedMeasure(user, saved.MeasureCount).Wait();
            }
        }

        [Fact]
        public void SummaryEmailWritesTheScreenIntoAnXlsAndOffersIt()
        {
            string note = AddDiary(server.ServiceLogin("manager"), 12);
            Login("manager", "manager1");
            device.Run("drawer Summary");
            string screen = device.Run("tap alnera_email");
            // Expects a chooser around a SEND intent with the Summary subject, streaming a
            // Summary_<digits and dashes>.xls file.
            Assert.Matches("intent android.intent.action.CHOOSER INTENT=\\(android.intent.action.SEND type=message/rfc822 .*SUBJECT=\"Alnera Retail Performance - Summary\" STREAM=\"content://[^\"]*/Summary_[0-9-]+\\.xls\"", screen);

            ISheet sheet = Sheet(screen);
            Assert.Equal(Shown(screen, "tvtitle"), Cell(sheet, 0, 0));
            var header = Items(screen, "recycler_view").Select(i => i.Single()).ToList();
            var title = sheet.GetMergedRegion(0);
            // The title is merged across the label column and one column per measure, so 4
            // measures give columns 0 to 4.
            Assert.Equal((0, 0, 0, header.Count), (title.FirstRow, title.LastRow, title.FirstColumn, title.LastColumn));
            Assert.Equal(new[] { Shown(screen, "tvmeasure0") }.Concat(header), Row(sheet, 1, header.Count + 1));
            var rows = Items(screen, "summaryrecyclerView");
            for (int i = 0; i < rows.Count; i++)
                Assert.Equal(rows[i], Row(sheet, 2 + i, header.Count + 1));
            // Comments start after the title row, the header row, the data rows and one blank row;
            // with 6 data rows the heading is on row 9, the column heads on row 10 and the entries
            // from row 11.
            int comments = 2 + rows.Count + 1;
            Assert.Equal(server.Label("comments"), Cell(sheet, comments, 0));
            Assert.Equal(new[] { server.Label("fromdate"), server.Label("todate"), server.Label("commentname") }, Row(sheet, comments + 1, 3));
            var diary = Items(screen, "commentsrecyclerView");
            Assert.Contains(diary, d => d[2].EndsWith(note));
            for (int i = 0; i < diary.Count; i++)
                Assert.Equal(diary[i], Row(sheet, comments + 2 + i, 3));
        }

        [Fact]
        public void LeagueRanksStoresPerTabWithoutNewCallsAndReloadsForThePickedNode()
        {
            Login("manager", "manager1");
            string screen = device.Run("drawer League Table");
            var node = data.Nodes.Single(n => n.Name == Shown(screen, "lastUpdatedLocation"));
            Assert.Equal(new[] { server.Label("CN_RATE"), server.Label("COS_COUNT"), server.Label("COS_VALUE") }, Items(screen, "summaryHeaderRecycler").Select(i => i.Single()));
            // Before any tab is tapped, the screen is expected to rank stores over the last 7
            // days.
            Assert.Equal(Expected(node.Id, "last_7_days"), Items(screen, "SummaryPercentageRecycler"));

            // With the network off, the tab switches must still produce correct rankings and must
            // not raise a dialog, which shows that the tabs use data already loaded.
            device.Run("network off");
            screen = device.Run("tap button2");
            Assert.Equal(Expected(node.Id, "this_week"), Items(screen, "SummaryPercentageRecycler"));
            screen = device.Run("tap button3");
            Assert.Equal(Expected(node.Id, "this_month"), Items(screen, "SummaryPercentageRecycler"));
            Assert.DoesNotContain("-- dialog", screen);
            device.Run("network on");

            device.Run("tap btnFilter");
            screen = device.Run("item recyclerView 1");
            device.Run("item recyclerViewPicker " + Items(screen, "recyclerViewPicker").FindIndex(i => i.Contains("South")));
            screen = device.Run("tap btnDone");
            Assert.Equal("South", Shown(screen, "lastUpdatedLocation"));
            // After the node is picked, the list reloads for node 3 and keeps the this_month tab
            // tapped last.
            Assert.Equal(Expected(3, "this_month"), Items(screen, "SummaryPercentageRecycler"));
        }

        [Fact]
        public void LeagueEmailWritesTheRankedStoresIntoAnXls()
        {
            Login("manager", "manager1");
            device.Run("drawer League Table");
            // Selects the week tab, which is why the subject ends with "for this Week".
            device.Run("tap button2");
            string screen = device.Run("tap buttonEmail");
            Assert.Matches("intent android.intent.action.CHOOSER INTENT=\\(android.intent.action.SEND type=message/rfc822 .*SUBJECT=\"Alnera Retail Performance - League Table for this Week\" STREAM=\"content://[^\"]*/LEAGUE_[0-9-]+\\.xls\"", screen);

            ISheet sheet = Sheet(screen);
            Assert.StartsWith(server.Label("this_Week") + " - ", Shown(screen, "filterText"));
            Assert.Equal(Shown(screen, "filterText"), Cell(sheet, 0, 0));
            // The position and store headings come from labels, while the three measure columns
            // hold the raw keys.
            Assert.Equal(new[] { server.Label("POSITION"), server.Label("STORE"), "CN_RATE", "COS_COUNT", "COS_VALUE" }, Row(sheet, 1, 5));
            // Each of the five header cells must carry exactly this fill colour.
            for (int c = 0; c < 5; c++)
                Assert.Equal(new byte[] { 39, 177, 185 }, ((HSSFCellStyle)sheet.GetRow(1).GetCell(c).CellStyle).FillForegroundColorColor.RGB);
            var rows = Items(screen, "SummaryPercentageRecycler");
            Assert.NotEmpty(rows);
            for (int i = 0; i < rows.Count; i++)
                Assert.Equal(rows[i], Row(sheet, 2 + i, 5));
            // No row may follow the last store row.
            Assert.Null(sheet.GetRow(2 + rows.Count));
        }

        // A diary entry for yesterday, added through the server route the Add diary screen calls.
        string AddDiary(User user, int node)
        {
            // Eight hex characters of a new Guid make the note unique, so it can be found by
            // suffix among older entries.
            string note = "Note " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Dated yesterday in the invariant culture, with comment id 11 and times 09:00 to
            // 11:30.
            var entry = new DiaryDetails { EntryHierarchyID = node, EntryDate = DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), EntryCommentId = 11, EntryNotes = note, UserName = user.UserName, FromTicks = "09:00", ToTicks = "11:30" };
            Assert.True(service.SaveDiaryNotes(user, entry).Result.IsValid);
            return note;
        }

        void AssertSummaryRows(string screen, string store, List<Srv.Measure> measures)
        {
            var node = data.Nodes.Single(n => n.Name == store);
            var expected = Periods.Select(p =>
            {
                var (from, to) = Srv.Server.Period(p);
                var sum = data.Sum(node.Id, from, to);
                // Each row holds the period label followed by each measure's value, formatted from
                // the node's totals between the period bounds.
                return new[] { server.Label(p) }.Concat(measures.Select(m => Srv.Server.Value(m.Type, sum))).ToList();
            });
            Assert.Equal(expected, Items(screen, "summaryrecyclerView"));
        }

        // The stores under the node ranked by conversion rate over the tab's days up to yesterday.
        List<List<string>> Expected(int node, string tab)
        {
            var to = DateTime.Today.AddDays(-1);
            // For this_week, ((int)DayOfWeek + 6) % 7 counts the days back to Monday: a Sunday
            // yesterday (0) goes back 6 days and a Wednesday (3) goes back 2. Any tab other than
            // the first two starts on the 1st of yesterday's month.
            var from = tab == "last_7_days" ? to.AddDays(-6) : tab == "this_week" ? to.AddDays(-(((int)to.DayOfWeek + 6) % 7)) : new DateTime(to.Year, to.Month, 1);
            // Ranks by transactions divided by traffic, highest first, with ties ordered by name;
            // rank numbers start at 1. The three value columns line up with the CN_RATE, COS_COUNT
            // and COS_VALUE headers.
            return data.StoresUnder(node).Select(n => new { n.Name, Sum = data.Sum(n.Id, from, to) })
                .OrderByDescending(x => (double)x.Sum.Transactions / x.Sum.Traffic).ThenBy(x => x.Name)
                .Select((x, i) => new List<string> { (i + 1).ToString(), x.Name, Srv.Server.Value("ConversionRate", x.Sum), Srv.Server.Value("Traffic", x.Sum), Srv.Server.Value("ATV_GBP", x.Sum) }).ToList();
        }

        string CommentText(int id)
        {
            // Searches the comments of every category; Single throws if the id is missing or
            // appears twice.
            return data.DiaryCategories.SelectMany(c => c.Comments).Single(c => c.Id == id).Name["1"];
        }

        // The quoted texts of each item of a list, as the screen prints them.
        static List<List<string>> Items(string screen, string list)
        {
            // Trimming a trailing \r also handles dumps with CRLF line endings.
            var lines = screen.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            int start = lines.FindIndex(l => l.StartsWith(list + " RecyclerView"));
            Assert.True(start >= 0, list + " not on screen");
            // Item lines begin with two spaces and "["; the first other line ends the list. Each
            // item keeps its quoted values in order, so `  [0] tvname "A" tvvalue "12"` gives
            // ["A", "12"].
            return lines.Skip(start + 1).TakeWhile(l => l.StartsWith("  [")).Select(l => Regex.Matches(l, "\\w+ \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList()).ToList();
        }

        // The .xls the e-mail intent carries, read back from the device's cache folder.
        ISheet Sheet(string screen)
        {
            // The file name is the last segment of the STREAM content URI.
            string name = Regex.Match(screen, "STREAM=\"content://[^\"]*/([^\"/]+)\"").Groups[1].Value;
            // The file is looked up in every folder under the device data directory, and Single
            // requires exactly one match.
            using (var file = File.OpenRead(Directory.GetFiles(device.DataDir, name, SearchOption.AllDirectories).Single()))
                return new HSSFWorkbook(file).GetSheet("Sheet1");
        }

        static string Cell(ISheet sheet, int row, int column)
        {
            // A missing row or cell yields null, so a comparison fails as a plain mismatch.
            return sheet.GetRow(row)?.GetCell(column)?.StringCellValue;
        }

        static List<string> Row(ISheet sheet, int row, int columns)
        {
            // Reads cells 0 to columns-1 of the row, with null for any that are absent.
            return Enumerable.Range(0, columns).Select(c => Cell(sheet, row, c)).ToList();
        }
    }
}
