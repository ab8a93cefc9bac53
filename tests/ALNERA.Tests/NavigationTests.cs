/*
 * Drives the app on a device through DeviceTests and checks the screen text each device command
 * returns against the server fixture's saved data. It covers the drawer's contents and order after
 * the user's menus are saved through ALNERAService, what each drawer item opens and the visit it
 * records, the options menu, the no-network screen, a token refused after logout, and voice search
 * queries. All tests share the fixture of ServerCollection, so the drawer test sets every menu
 * back to enabled in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNERA.Services;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>Drawer, options menu, no network, session expiry and voice query, on the device against the replacement server.</summary>
    [Collection(ServerCollection.Name)]
    public class NavigationTests : DeviceTests
    {
        /// <summary>
        /// Device command prefix that starts the activity with a search action; each test appends
        /// the spoken query, such as today or yesterday.
        /// </summary>
        const string VoiceSearch = "start ALNERACompatActivity action=com.google.android.gms.actions.SEARCH_ACTION query=";

        // The screen each menu of UIService.NavigateToLandingPage opens (null: it hands an intent out instead).
        static readonly Dictionary<string, string> Screens = new Dictionary<string, string>
        {
            { "OUTLOOKFORTODAY", "OutlookforTodayActivity" }, { "YESTERDAYSSTATS", "YesterdaystatActivity" },
            { "WEEKTODATESTATS", "WeektodaystatActivity" }, { "MONTHTODATESTATS", "MonthtodatestatActivity" },
            { "TODAYSSTATS", "TodaysStatsActivity" }, { "SUMMARY", "SummaryActivity" }, { "LEAGUETABLE", "LeagueTableActivity" },
            { "OCCUPANSIAPP", "OccupancyDashBoardActivity" }, { "WHATIFCALCULATOR", "WhafifcalculatorActivity" },
            { "ADDADIARYCOMMENT", "AddDiaryActivity" }, { "REQUESTACALLBACK", null }, { "PREFERENCES", "PreferenceActivity" },
            { "LINKTOFUSIONHUB", null }, { "ACHIEVEMENTS", "AchievementsActivity" }, { "MESSAGEHISTORY", "MessageHistoryActivity" },
        };

        public NavigationTests(ServerFixture server) : base(server) { }

        [Fact]
        public void DrawerListsEnabledMenusInUserOrderAndOpensEach()
        {
            // Snapshot of the saved data; its menu list gives both the ids saved below and the
            // order that the final loop walks.
            var data = server.SavedData();
            var ids = data.Menus.Select(m => m.Id).ToList();
            var service = new ALNERAService();
            var user = server.ServiceLogin("manager");
            // The user's own order: reversed, with the last menu switched off.
            var order = ids.Take(ids.Count - 1).Reverse().Select(id => id + ":1").Concat(new[] { ids.Last() + ":0" }).ToList();
            try
            {
                // Example: with ids 1, 2, 3, 4 the saved string is "3:1,2:1,1:1,4:0", so the
                // drawer should list the menus of ids 3, 2 and 1 and leave out 4.
                Assert.True(service.SaveMenus(user, string.Join(",", order)).Result.IsValid);
                // Maps each enabled pair back to its menu name and keeps the saved order; the
                // disabled last menu drops out here.
                var enabled = order.Where(p => p.EndsWith(":1")).Select(p => data.Menus.First(m => m.Id + ":1" == p).Name).ToList();
                string screen = Login("manager", "manager1");
                // The first screen after login should be the first enabled menu that opens a
                // screen of its own; REQUESTACALLBACK is passed over because its Screens entry is
                // null.
                Assert.Contains("== " + Screens[enabled.First(n => n != "REQUESTACALLBACK")] + " ==", screen);
                screen = device.Run("home");
                // The drawer line lists the labels of the enabled menus joined by " | ", so one
                // check covers both the order and the absent disabled menu.
                Assert.Contains("nvView NavigationView " + string.Join(" | ", enabled.Select(n => server.Label(n))) + " bg", screen);
            }
            finally
            {
                // Enables every menu again in the data's own order even when an assertion fails,
                // because the server is shared with the other tests of the collection.
                service.SaveMenus(user, string.Join(",", ids.Select(id => id + ":1"))).Wait();
            }

            // The callback mail is built from the company's address, subject and client name and
            // the name of the manager's root node, so all of these are read from the same data.
            var company = data.Companies.First(c => c.Id == Company);
            string store = data.Node(data.Users.First(u => u.Name == "manager").Root).Name;
            // Walks every menu in the data, including the one switched off above, which the
            // finally block has switched on again.
            foreach (var menu in data.Menus)
            {
                string screen = device.Run("drawer " + server.Label(menu.Name));
                // The two menus with a null Screens entry are checked by the intent they hand out:
                // a mail intent with subject key "1" and a text naming client, user and store, or
                // a view intent whose address starts with the company id.
                if (menu.Name == "REQUESTACALLBACK")
                    Assert.Contains("-- intent android.intent.action.SEND type=message/rfc822 EMAIL=[" + company.Email + "] SUBJECT=\"" + company.Subject["1"]
                        + "\" TEXT=\"" + company.Client + " - manager - " + store + "\"", screen);
                else if (menu.Name == "LINKTOFUSIONHUB")
                    Assert.Contains("-- intent android.intent.action.VIEW http://" + Company + ".", screen);
                else
                    Assert.Contains("== " + Screens[menu.Name] + " ==", screen);
                // Every drawer choice, even one that only hands out an intent, must leave a visit
                // for this user and menu as the last one saved.
                var visit = server.SavedData().Visits.Last();
                Assert.Equal(("manager", menu.Name), (visit.User, visit.Menu));
            }
        }

        [Fact]
        public void OptionsMenuLogsOutOrClearsCompanyId()
        {
            // Logs in with remember set, so the restarts below show what each option leaves in the
            // app's stored data.
            Login("manager", "manager1", remember: true);
            Assert.Contains("-- menu action_settings \"manager", device.Run("menu"));
            // The session user and token are kept before the option is used, so the server's
            // answer to that token can be checked afterwards.
            var old = AppSession.User;
            string token = old.Token;

            Assert.Contains("== LoginActivity ==", device.Run("option action_language"));
            // Calls the menu service directly with the old user name and token; IsValidToken false
            // shows the language option also ended the session on the server.
            var refused = new ALNERAService().GetMenus(new User { UserName = old.UserName, SerialKey = Company, Token = token }).Result;
            Assert.False(refused.IsValidToken);
            // Starting again from the same data directory must land on login, so the remembered
            // login is no longer used.
            Assert.Contains("== LoginActivity ==", Start(device.DataDir));

            device.Run("type login_UserNameEditText manager");
            device.Run("type login_PasswordEditText manager1");
            device.Run("tap loginBtn");
            // The serial key option goes back to the company id screen, and a restart from the
            // saved data starts there too, so the company id is no longer kept.
            Assert.Contains("== FussionhuburlActivity ==", device.Run("option action_serialkey"));
            Assert.Contains("== FussionhuburlActivity ==", Start(device.DataDir));
        }

        [Fact]
        public void NoNetworkOpensNetworkScreenAndRefreshReturnsToLaunch()
        {
            // With the network off, submitting the company id opens NetworkActivity.
            Start();
            device.Run("network off");
            device.Run("type fussionhuburlEdt " + Company);
            Assert.Contains("== NetworkActivity ==", device.Run("tap submitBtn"));
            // Tapping the action button while still offline shows the no-connection message in a
            // dialog.
            Assert.Contains("No internet connection please try again later!", device.Run("tap actionBtn"));
            device.Run("dialog OK");
            device.Run("network on");
            // Retry, with the launch languages already loaded, leaves the screen as Refresh does
            Assert.Contains("== FussionhuburlActivity ==", device.Run("tap retryButton"));

            // Second case: the company id is submitted online and the network is cut before login,
            // so the login tap opens NetworkActivity; once the network is back, the action button
            // returns to login.
            device.Run("type fussionhuburlEdt " + Company);
            device.Run("tap submitBtn");
            device.Run("network off");
            device.Run("type login_UserNameEditText manager");
            device.Run("type login_PasswordEditText manager1");
            Assert.Contains("== NetworkActivity ==", device.Run("tap loginBtn"));
            device.Run("network on");
            Assert.Contains("== LoginActivity ==", device.Run("tap actionBtn"));
        }

        [Fact]
        public void RefusedTokenShowsSessionExpiredAndOkReturnsToLaunch()
        {
            Login("manager", "manager1");
            // Ends the session on the server directly, so the app still holds a token the server
            // no longer accepts.
            Assert.True(new ALNERAService().Logout(AppSession.User).Result.IsValid);

            // The next drawer choice gets the refused token back and shows the session expired
            // label; the dialog's OK then returns to login.
            string screen = device.Run("drawer " + server.Label("YESTERDAYSSTATS"));
            Assert.Contains(server.Label("lblsessionexpire"), screen);
            Assert.Contains("== LoginActivity ==", device.Run("dialog OK"));

            // logging out of a session the server has already ended still leaves it
            Login("manager", "manager1");
            // Ends the session on the server first and ignores the result; the language option
            // must still reach the login screen.
            new ALNERAService().Logout(AppSession.User).Wait();
            Assert.Contains("== LoginActivity ==", device.Run("option action_language"));
        }

        [Fact]
        public void VoiceQueryOpensStatsWhenLoggedInElseRunsLaunchAndSpeaks()
        {
            Login("manager", "manager1");
            // While logged in, a search intent with the query today opens today's stats screen.
            string screen = device.Run(VoiceSearch + "today");
            Assert.Contains("== TodaysStatsActivity ==", screen);
            // the answer is spoken once the figures have arrived
            Assert.Contains("-- speech \"Todays Stats for " + Shown(screen, "locationFooterValue") + "  Traffic is " + server.SavedData().Sum(1, DateTime.Today, DateTime.Today).Traffic + "\"", screen);
            screen = device.Run(VoiceSearch + "yesterday");
            Assert.Contains("== YesterdaystatActivity ==", screen);
            Assert.DoesNotContain("-- crash", screen);
            // Yesterday's answer is spoken as two lines, location and then traffic, both read back
            // from the screen; carriage returns are removed so the newline between them matches
            // whether the dump uses CRLF or LF.
            Assert.Contains("-- speech \"Yesterdays Stats for " + Shown(screen, "locationValueTv") + ".\"\n-- speech \"Traffic is " + Shown(screen, "tvvalue1") + ".\"", screen.Replace("\r", ""));

            // After the language option has ended the session, the same query opens login and
            // speaks that nobody is logged in.
            device.Run("option action_language");
            screen = device.Run(VoiceSearch + "today");
            Assert.Contains("== LoginActivity ==", screen);
            Assert.Contains("-- speech \"You have not yet logged-in in ALNERA Traffic Count\"", screen);
        }
    }
}
