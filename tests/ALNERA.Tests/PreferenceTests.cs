/*
 * Tests the Preferences screens on the device: the list and its back buttons, the measure count
 * and order, the outlook, the drawer menus and the preferred store. Tests that save go through
 * OnFreshServer, which runs them under WithServer on a separate data copy. It hands them a
 * function that loads the manager from that copy's file at each call, so every check made after a
 * save sees what was written. Drawer cuts the drawer line out of a screen dump so that menu orders
 * can be compared as text.
 */
using System;
using System.Linq;
using AlneraServer;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>Preferences: the list, measures, outlook, menus and preferred store, on the device (issue 8).</summary>
    [Collection(ServerCollection.Name)]
    public class PreferenceTests : DeviceTests
    {
        public PreferenceTests(ServerFixture server) : base(server) { }

        /// <summary>Logs in as manager against a second replacement on a fresh data copy and opens Preferences; the test saves there.</summary>
        void OnFreshServer(Action<Func<User>> test)
        {
            // The empty first action leaves the copied data unchanged; the body receives the path
            // that User is loaded from.
            WithServer(data => { }, path =>
            {
                Login("manager", "manager1");
                device.Run("drawer " + server.Label("PREFERENCES"));
                // The file is reloaded on each call, so calling the function before and after a
                // save gives the old and then the new values.
                test(() => Data.Load(path).Users.First(u => u.Name == "manager"));
            });
        }

        static string Drawer(string screen)
        {
            // Returns what follows the prefix on the first drawer line, the labels joined by " |
            // "; First throws if the screen shows no drawer.
            return screen.Split('\n').First(l => l.StartsWith("nvView NavigationView ")).Substring("nvView NavigationView ".Length);
        }

        [Fact]
        public void PreferencesListOpensEachScreenAndBackReturns()
        {
            Login("manager", "manager1");
            string screen = device.Run("drawer " + server.Label("PREFERENCES"));
            Assert.Contains("== PreferenceActivity ==", screen);
            // The three arrays run in parallel: row i has label keys[i], opens screens[i] and is
            // left with the back button backs[i].
            string[] keys = { "PreferenceMeasure", "PreferenceOutlook", "PreferenceMenu", "CHANGETHEPREFERREDSTORE" };
            string[] screens = { "PreferenceMeasureActivity", "PreferenceOutlookActivity", "PreferenceMenuActivity", "PreferenceLocationActivity" };
            string[] backs = { "measureOrderBack", "backOutlook", "backReorder", "locationBack" };
            for (int i = 0; i < keys.Length; i++)
            {
                // Each row must appear at index i with a transparent background and its label,
                // which fixes the row order as well.
                Assert.Contains("[" + i + "] bg #00000000, PreferenceTV \"" + server.Label(keys[i]) + "\"", screen);
                Assert.Contains("== " + screens[i] + " ==", device.Run("item preferenceRecyclerView " + i));
                Assert.Contains("== PreferenceActivity ==", device.Run("tap " + backs[i]));
            }
        }

        [Fact]
        public void MeasuresCountAndOrderAreSavedAndShownInTheSummary()
        {
            OnFreshServer(user =>
            {
                var measures = server.SavedData().Measures;
                // The manager's saved ids become labels in saved order, so names[i] is the label
                // of the i-th saved measure.
                string[] order = user().Measures.Split(',');
                string[] names = order.Select(id => server.Label(measures.First(m => m.Id == int.Parse(id)).Label)).ToArray();
                string screen = device.Run("item preferenceRecyclerView 0");
                Assert.Contains("measureOrderRecycler RecyclerView " + user().MeasureCount + " items", screen);
                screen = device.Run("tap measureorderTopLayout");
                Assert.Contains("movableRecyclerView RecyclerView " + measures.Count + " items", screen);
                // Row 3 of the count picker should give a count of 4, and four measures are then
                // listed.
                device.Run("item movableRecyclerView 3");
                screen = device.Run("tap pickerDone_measureorder");
                Assert.Contains("measureOrderRecycler RecyclerView 4 items", screen);
                Assert.Contains("[3] menuTV \"" + names[3] + "\"", screen);
                // Dragging row 3 to row 0 moves the fourth measure to the top. Example: an old
                // order of 5,2,7,1,9 must be saved starting with "1,5,2,7,".
                Assert.Contains("[0] menuTV \"" + names[3] + "\"", device.Run("drag measureOrderRecycler 3 0"));

                Assert.Contains("== PreferenceActivity ==", device.Run("tap measureOrderUpdate"));
                // After the update both the saved count and the new order are read back from the
                // data file.
                Assert.Equal(4, user().MeasureCount);
                Assert.StartsWith(string.Join(",", order[3], order[0], order[1], order[2]) + ",", user().Measures);

                // The Summary screen shows exactly four cells in the new order; carriage returns
                // are removed so the newlines between them match.
                screen = device.Run("drawer " + server.Label("SUMMARY"));
                Assert.Contains("recycler_view RecyclerView 4 items\n  [0] summaryCellLabel \"" + names[3] + "\"\n  [1] summaryCellLabel \"" + names[0]
                    + "\"\n  [2] summaryCellLabel \"" + names[1] + "\"\n  [3] summaryCellLabel \"" + names[2] + "\"", screen.Replace("\r", ""));
            });
        }

        [Fact]
        public void MeasuresUpdateBeforeACountIsPickedSaysWhyAndStays()
        {
            // The measure count is set to zero before the copy is made, so an update with no count
            // picked stays on the screen and shows a dialog.
            WithServer(data => data.Users.First(u => u.Name == "manager").MeasureCount = 0, path =>
            {
                Login("manager", "manager1");
                device.Run("drawer " + server.Label("PREFERENCES"));
                device.Run("item preferenceRecyclerView 0");
                string screen = device.Run("tap measureOrderUpdate");
                Assert.Contains("== PreferenceMeasureActivity ==", screen);
                Assert.Contains("-- dialog", screen);
            });
        }

        [Fact]
        public void OutlookChoiceIsSavedAndComesBackAsTheDefault()
        {
            OnFreshServer(user =>
            {
                var outlooks = server.SavedData().Outlooks;
                // Picks the first outlook other than the saved one, so that saving it makes a
                // visible change.
                var picked = outlooks.First(o => o.Name != user().Outlook);
                string screen = device.Run("item preferenceRecyclerView 1");
                Assert.Contains("bottomTv TextView \"" + server.Label(user().Outlook) + "\"", screen);
                screen = device.Run("tap topLayout");
                // The picker opens with the saved outlook checked.
                Assert.Contains("radiobtn \"\" checked, radioTV \"" + server.Label(user().Outlook) + "\"", screen);
                device.Run("item pickerRecyclerView " + outlooks.IndexOf(picked));
                Assert.Contains("bottomTv TextView \"" + server.Label(picked.Name) + "\"", device.Run("tap pickerDone"));
                // a save that fails keeps the screen open and says why
                Assert.Contains("== PreferenceOutlookActivity ==", Offline("tap updateOutlook"));

                // Online the same tap saves and returns to the list, and the outlook shown when
                // the row is opened again is the one picked.
                Assert.Contains("== PreferenceActivity ==", device.Run("tap updateOutlook"));
                Assert.Equal(picked.Name, user().Outlook);
                screen = device.Run("item preferenceRecyclerView 1");
                Assert.Contains("bottomTv TextView \"" + server.Label(picked.Name) + "\"", screen);
            });
        }

        [Fact]
        public void MenusKeepPreferencesAndYesterdayAndSaveStateAndOrderForTheDrawer()
        {
            OnFreshServer(user =>
            {
                var menus = server.SavedData().Menus;
                // The drawer labels before the change, with the checked mark removed, are the base
                // for the order expected after the save.
                string before = Drawer(device.Run("home")).Replace(" (checked)", "");
                string screen = device.Run("item preferenceRecyclerView 2");
                Assert.Contains("reOrderMenuListView RecyclerView " + menus.Count + " items", screen);
                // Yesterday's stats and Preferences cannot be switched off: tapping their boxes
                // leaves them checked and disabled.
                foreach (string name in new[] { "YESTERDAYSSTATS", "PREFERENCES" })
                {
                    int i = menus.FindIndex(m => m.Name == name);
                    Assert.Contains("[" + i + "] menuTV \"" + server.Label(name) + "\", menuCB \"\" checked disabled", device.Run("tap menuCB " + i));
                }
                int league = menus.FindIndex(m => m.Name == "LEAGUETABLE"), summary = menus.FindIndex(m => m.Name == "SUMMARY");
                // League table is switched off, and Summary is dragged to the top of the list.
                Assert.Contains("[" + league + "] menuTV \"" + server.Label("LEAGUETABLE") + "\", menuCB \"\" unchecked", device.Run("tap menuCB " + league));
                Assert.Contains("[0] menuTV \"" + server.Label("SUMMARY") + "\"", device.Run("drag reOrderMenuListView " + summary + " 0"));

                Assert.Contains("== PreferenceActivity ==", device.Run("tap updateReorder"));
                // Menus are saved as id:state pairs in drawer order, with Summary first and on,
                // and the league table kept with state 0.
                var saved = user().Menus.Split(',');
                Assert.Equal(menus[summary].Id + ":1", saved[0]);
                Assert.Contains(menus[league].Id + ":0", saved);
                // The expected drawer is Summary first, followed by the earlier drawer without
                // Summary and without the hidden league table.
                var expected = new[] { server.Label("SUMMARY") }.Concat(before.Split(" | ").Where(m => m != server.Label("SUMMARY") && m != server.Label("LEAGUETABLE")));
                Assert.Equal(string.Join(" | ", expected), Drawer(device.Run("home")).Replace(" (checked)", ""));
            });
        }

        [Fact]
        public void PreferredStoreNeedsTheStoreLevelThenSavesAndTheFooterNamesIt()
        {
            OnFreshServer(user =>
            {
                var data = server.SavedData();
                string validation = server.Label("ApplicationPreferenceSelectLocationValidation");
                string screen = device.Run("item preferenceRecyclerView 3");
                // The first list has one row for each level in the data.
                Assert.Contains("preferenceInitialRecyclerView RecyclerView " + data.Levels.Count + " items", screen);
                // Updating before any store is chosen shows the validation text; a choice made at
                // level row 1 shows South but still fails, because only the store level's choice
                // is accepted.
                Assert.Contains(validation, device.Run("tap locationUpdate"));
                device.Run("dialog OK");
                Assert.Contains("StoreName \"South\"", Pick("preferenceInitialRecyclerView", 1, "pickerPrefRecyclerView", 1, "pickerPrefDone"));
                Assert.Contains(validation, device.Run("tap locationUpdate"));
                device.Run("dialog OK");
                string store = data.Node(13).Name;
                // Pick uses level row 2 and its picker row 2, which should be node 13.
                Assert.Contains("StoreName \"" + store + "\"", Pick("preferenceInitialRecyclerView", 2, "pickerPrefRecyclerView", 2, "pickerPrefDone"));
                // another level's picker, an item tapped and cancelled, does not change the store that is saved
                Pick("preferenceInitialRecyclerView", 1, "pickerPrefRecyclerView", 0, "pickerPrefCancel");
                // a save that fails keeps the screen open and the store that was saved before
                Assert.Contains("== PreferenceLocationActivity ==", Offline("tap locationUpdate"));
                // After the failed offline save, the stored preferred store is still not 13.
                Assert.NotEqual(13, user().PreferredStore);

                Assert.Contains("== PreferenceActivity ==", device.Run("tap locationUpdate"));
                // Online the save writes 13, the list shows that store on its store row, and the
                // Outlook for Today footer then names it.
                Assert.Equal(13, user().PreferredStore);
                Assert.Contains("[2] Label \"Store\", StoreName \"" + store + "\"", device.Run("item preferenceRecyclerView 3"));
                device.Run("tap locationBack");
                Assert.Contains("tvLocationFooterValue TextView \"" + store + "\"", device.Run("drawer " + server.Label("OutlookForToday")));
            });
        }
    }
}
