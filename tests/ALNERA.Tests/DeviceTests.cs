using System;
using System.IO;
using System.Linq;
using AlneraServer;
using Android.StandIn;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>The app on the stand-in device, from its start, against the replacement server.</summary>
    [Collection(ServerCollection.Name)]
    public abstract class DeviceTests : IDisposable
    {
        protected const string Company = ServerFixture.Company;
        /// <summary>What the app's service wrapper answers when the device has no network.</summary>
        protected const string NoInternet = "No internet connection available!";
        protected readonly ServerFixture server;
        protected Device device;

        public DeviceTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>Starts the app on a device with a fresh data folder (or the one given, as after a restart).</summary>
        protected string Start(string dataDir = null)
        {
            // A test may call Start more than once, so the earlier device is stopped before a new
            // one replaces it.
            device?.Stop();
            // A GUID-named temp folder gives every start an empty data folder; passing the
            // previous one resumes as after a restart.
            device = new Device(typeof(ALNERA.Android.Activities.SplashscreenActivity), dataDir ?? Path.Combine(Path.GetTempPath(), "alnera-device-" + Guid.NewGuid().ToString("N")));
            device.Start();
            return device.Screen();
        }

        /// <summary>Company ID and login as the user, from a fresh start (or a restart on the data folder given); returns the screen after login.</summary>
        protected string Login(string user, string password, bool remember = false, string dataDir = null)
        {
            Start(dataDir);
            device.Run("type fussionhuburlEdt " + Company);
            device.Run("tap submitBtn");
            device.Run("type login_UserNameEditText " + user);
            device.Run("type login_PasswordEditText " + password);
            // A tap toggles the checkbox, so it is tapped only when remember is asked for.
            if (remember)
                device.Run("tap login_rememberpassword_checkboxs");
            return device.Run("tap loginBtn");
        }

        /// <summary>Picks item N of the level's picker for filter row ROW and presses Done.</summary>
        protected string Pick(string rows, int row, string picker, int item, string done)
        {
            device.Run("item " + rows + " " + row);
            device.Run("item " + picker + " " + item);
            return device.Run("tap " + done);
        }

        /// <summary>Runs the command with the network off and checks that the screen says so; dismisses that alert and turns the network back on.</summary>
        protected string Offline(string command)
        {
            device.Run("network off");
            string screen = device.Run(command);
            Assert.Contains(NoInternet, screen);
            device.Run("dialog OK");
            device.Run("network on");
            return screen;
        }

        /// <summary>The text of the visible view with that id on a printed screen.</summary>
        protected static string Shown(string screen, string id)
        {
            // Throws if no line starts with the id. Takes the text between the first pair of
            // quotes, so a line reading nameEdt "Ann" hint "Name" gives Ann.
            return screen.Split('\n').First(line => line.StartsWith(id + " ")).Split('"')[1];
        }

        /// <summary>Runs the test against a second replacement on a fresh data copy changed first; points the app back afterwards.</summary>
        protected void WithServer(Action<Data> change, Action<string> test)
        {
            server.WithServer(change, path =>
            {
                try
                {
                    test(path);
                }
                finally
                {
                    // The device points at the second server, so it is stopped and dropped even
                    // when the test fails; the next step has to Start again.
                    device?.Stop();
                    device = null;
                }
            });
        }

        public void Dispose()
        {
            // Null when nothing was started or WithServer has already dropped the device.
            device?.Stop();
        }
    }
}
