using System.Linq;
using AlneraServer;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>Launch, company ID, login, preferred-store onboarding and back, on the device (issue 4).</summary>
    [Collection(ServerCollection.Name)]
    public class LaunchLoginTests : DeviceTests
    {
        public LaunchLoginTests(ServerFixture server) : base(server) { }

        [Fact]
        public void FirstLaunchShowsCompanyIdScreenAndBlankSubmitAlerts()
        {
            // Start returns the printed screen, so the first screen can be checked without another
            // command.
            string screen = Start();
            Assert.Contains("== FussionhuburlActivity ==", screen);
            Assert.Contains("fussionhuburlEdt EditText", screen);

            // Submitting with the company field still empty must raise the blank-company alert
            // instead of moving on.
            screen = device.Run("tap submitBtn");
            Assert.Contains(server.Label("EMesg_BlankFusion"), screen);
        }

        [Fact]
        public void LaunchOpensTheScreenOfWhatIsSavedAndRememberedLoginSurvivesRestart()
        {
            Assert.Contains("== FussionhuburlActivity ==", Start());
            device.Run("type fussionhuburlEdt " + Company);
            device.Run("tap submitBtn");

            // Restarting on the same data folder opens login, so the submitted company ID was
            // saved; the language picker must not be open at that point.
            string screen = Start(device.DataDir);
            Assert.Contains("== LoginActivity ==", screen);
            Assert.DoesNotContain("language_picker_done_button", screen);
            // The restart right after this tap lands on the company screen again, so changing the
            // server address leaves no company ID for the next launch.
            Assert.Contains("== FussionhuburlActivity ==", device.Run("tap newserverAddressBtn"));
            Assert.Contains("== FussionhuburlActivity ==", Start(device.DataDir));

            // remember = true ticks the remember-password box, which is what lets the following
            // restart skip login and open the outlook screen.
            Assert.Contains("== OutlookforTodayActivity ==", Login("manager", "manager1", true, device.DataDir));

            screen = Start(device.DataDir);
            Assert.Contains("== OutlookforTodayActivity ==", screen);
            Assert.Contains("tvMenuValue TextView \"" + server.Label("OUTLOOKFORTODAY") + "\"", screen);
        }

        [Fact]
        public void ForcedVersionOtherThanTheManifestsAsksToUpdateAndHandsOutMarketLink()
        {
            // Only the copied data changes: the active Android version becomes 9.9, which no
            // longer matches the app's own version, so the splash screen must ask for an update.
            WithServer(data => data.Versions.Single(v => v.Platform == "Android" && v.IsActive).VersionNo = "9.9", path =>
            {
                string screen = Start();
                Assert.Contains("== SplashscreenActivity ==", screen);
                Assert.Contains(server.Label("AppUpdateInformation"), screen);
                Assert.Contains("-- intent android.intent.action.VIEW market://details?id=com.alnera.trafficcount", device.Run("dialog Ok"));
            });
        }

        [Fact]
        public void UnknownCompanyIdIsRefusedAndKnownOneByImeDoneOpensLogin()
        {
            Start();
            device.Run("type fussionhuburlEdt NOSUCHCOMPANY");
            string screen = device.Run("tap submitBtn");
            Assert.Contains(server.Label("INVALIDCOMPANYID"), screen);
            Assert.Contains("== FussionhuburlActivity ==", screen);

            device.Run("dialog OK");
            device.Run("type fussionhuburlEdt " + Company);
            // The IME done action on the company field has to submit the same way the button does.
            screen = device.Run("ime fussionhuburlEdt done");
            Assert.Contains("== LoginActivity ==", screen);
            Assert.Contains("loginBtn Button \"" + server.Label("LOGIN_HEADER_DESCRIPTION") + "\"", screen);
        }

        [Fact]
        public void LoginInPickedLanguageRefusesEmptyAndWrongPasswordThenLands()
        {
            Start();
            device.Run("type fussionhuburlEdt " + Company);
            device.Run("tap submitBtn");
            device.Run("tap language_layout");
            // The picker rows follow the order of the server's language list, so the index of
            // language Id 2 in that list is the row to pick.
            int french = server.SavedData().Languages.FindIndex(l => l.Id == 2);
            device.Run("item language_mPickerRecyclerView " + french);
            // labels that cannot be fetched leave the language and labels shown
            string screen = Offline("tap language_picker_done_button");
            // After the failed fetch the login screen still shows English and its English title.
            Assert.Contains("language_name TextView \"English\"", screen);
            Assert.Contains("login_TitleTextView TextView \"" + server.Label("LOGIN_HEADER_DESCRIPTION") + "\"", screen);
            device.Run("tap language_layout");
            device.Run("item language_mPickerRecyclerView " + french);
            // With the network back on, the same pick goes through and every label switches to
            // language 2's text.
            screen = device.Run("tap language_picker_done_button");
            Assert.Contains("login_TitleTextView TextView \"" + server.Label("LOGIN_HEADER_DESCRIPTION", "2") + "\"", screen);
            Assert.Contains("hint \"" + server.Label("USERNAME_LOGIN_DESCRIPTION", "2") + "\"", screen);
            Assert.Contains("newserverAddressBtn Button \"" + server.Label("CHANGE_URL", "2") + "\"", screen);
            Assert.DoesNotContain("language_picker_done_button", screen);

            // Empty user name and password are refused before anything is sent.
            Assert.Contains(server.Label("EMPTYUSERORPASSWORD", "2"), device.Run("tap loginBtn"));
            device.Run("dialog OK");
            device.Run("type login_UserNameEditText manager");
            device.Run("type login_PasswordEditText wrong");
            Assert.Contains(server.Label("INVALIDUSERNAMEORPASSWORD", "2"), device.Run("tap loginBtn"));
            device.Run("dialog OK");
            // Type clears the field before typing, so this replaces "wrong" instead of appending
            // to it.
            device.Run("type login_PasswordEditText manager1");
            screen = device.Run("tap loginBtn");
            Assert.Contains("== OutlookforTodayActivity ==", screen);
            Assert.Contains("tvMenuValue TextView \"" + server.Label("OUTLOOKFORTODAY", "2") + "\"", screen);
        }

        [Fact]
        public void UserWithoutPreferredStorePicksOneAtStoreLevelThenLandsDirectly()
        {
            WithServer(data =>
            {
                var north = data.Users.Single(u => u.Name == "north");
                // Only this test's copy of the data changes: two entries are put in front of
                // north's menu string before login.
                north.Menus = "11:1,1:0," + north.Menus;
            }, path =>
            {
                string screen = Login("north", "north1");
                Assert.Contains("== PreferedStoreSelectionActivity ==", screen);
                // Submitting before any level is picked is refused.
                Assert.Contains(server.Label("STORELEVELVALIDATION"), device.Run("tap submit"));
                device.Run("dialog OK");

                // Row 0 is the top level; picking North there is still not enough, since the next
                // submit is refused again.
                screen = Pick("storeSelectionRecyclerview", 0, "pickerRecyclerview", 1, "pickerDone");
                Assert.Contains("StoreName \"North\"", screen);
                Assert.Contains(server.Label("STORELEVELVALIDATION"), device.Run("tap submit"));
                device.Run("dialog OK");

                // Opening row 1 lists the stores under node 2.
                screen = device.Run("item storeSelectionRecyclerview 1");
                Data data = Data.Load(path);
                var stores = data.StoresUnder(2).Select(n => n.Name).ToList();
                // the screen's own "All" and the server's placeholder under North
                Assert.Equal(stores.Count + 2, screen.Split('\n').Count(line => line.Contains("radioTV")));
                foreach (string name in stores)
                    Assert.Contains("radioTV \"" + name + "\"", screen);
                // Takes the second quoted text on the row marked [2], which is the name of the
                // store that item 2 picks next.
                string picked = screen.Split('\n').First(line => line.Contains("[2]")).Split('"')[3];
                device.Run("item pickerRecyclerview 2");
                Assert.Contains("StoreName \"" + picked + "\"", device.Run("tap pickerDone"));
                Assert.Contains("== YesterdaystatActivity ==", device.Run("tap submit"));
                // The server must now store that store's node id as north's preferred store.
                Assert.Equal(data.Nodes.Single(n => n.Name == picked).Id, Data.Load(path).Users.Single(u => u.Name == "north").PreferredStore);

                // A second login with the preferred store saved skips onboarding and goes straight
                // to yesterday's stats.
                Assert.Contains("== YesterdaystatActivity ==", Login("north", "north1"));
            });
        }

        [Fact]
        public void BackOnceWarnsAndTwiceClosesTheScreen()
        {
            Start();
            string screen = device.Run("back");
            Assert.Contains("== FussionhuburlActivity ==", screen);
            // The first back only shows the exit toast and stays on the screen; the second one
            // closes it.
            Assert.Contains("-- toast \"Press to exit\"", screen);
            Assert.Contains("== (no activity) ==", device.Run("back"));
        }
    }
}
