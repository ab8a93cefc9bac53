// Starts the app on the stand-in Android device: hands the launcher activity to the device console.
namespace ALNERA.Android.Launcher
{
    static class Program
    {
        static int Main(string[] args)
        {
            return global::Android.StandIn.Device.Main(typeof(ALNERA.Android.Activities.SplashscreenActivity), args);
        }
    }
}
