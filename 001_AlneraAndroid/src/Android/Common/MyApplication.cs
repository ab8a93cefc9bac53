/*
 * Stores the process-wide application context in a static field during OnCreate; getAppContext
 * returns null until that OnCreate has run.
 */
using Android.App;
using Android.Content;

namespace ALNERA.Android.Common
{
    public class MyApplication : Application
    {
        static  Context context;

        public override void OnCreate()
        {
            base.OnCreate();
            context = Application.Context;
        }

        public static Context getAppContext()
        {
            return MyApplication.context;
        }
    }
}
