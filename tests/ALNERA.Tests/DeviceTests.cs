using System;
using System.IO;
using Android.StandIn;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>The app on the stand-in device, from its start, against the replacement server.</summary>
    [Collection(ServerCollection.Name)]
    public class DeviceTests : IDisposable
    {
        protected const string Company = "ALNERADEMO";
        protected readonly ServerFixture server;
        protected Device device;

        public DeviceTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>Starts the app on a device with a fresh data folder (or the one given, as after a restart).</summary>
        protected string Start(string dataDir = null)
        {
            device?.Stop();
            device = new Device(typeof(ALNERA.Android.Activities.SplashscreenActivity), dataDir ?? Path.Combine(Path.GetTempPath(), "alnera-device-" + Guid.NewGuid().ToString("N")));
            device.Start();
            return device.Screen();
        }

        /// <summary>Company ID and login as the user, from a fresh start; returns the screen after login.</summary>
        protected string Login(string user, string password, bool remember = false)
        {
            Start();
            device.Run("type fussionhuburlEdt " + Company);
            device.Run("tap submitBtn");
            device.Run("type login_UserNameEditText " + user);
            device.Run("type login_PasswordEditText " + password);
            if (remember)
                device.Run("tap login_rememberpassword_checkboxs");
            return device.Run("tap loginBtn");
        }

        public void Dispose()
        {
            device?.Stop();
        }

        [Fact]
        public void FirstLaunchShowsCompanyIdScreenAndBlankSubmitAlerts()
        {
            string screen = Start();
            Assert.Contains("== FussionhuburlActivity ==", screen);
            Assert.Contains("fussionhuburlEdt EditText", screen);

            screen = device.Run("tap submitBtn");
            Assert.Contains("Please enter the company ID", screen);
        }
    }
}
