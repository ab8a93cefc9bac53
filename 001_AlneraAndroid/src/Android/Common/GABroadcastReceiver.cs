/*
 * Broadcast receiver that answers every intent it receives with a short "Received intent!" toast.
 */
using Android.Content;
using Android.Widget;

namespace ALNERA.Android.Common
{
    public class GABroadcastReceiver : BroadcastReceiver
    {
        //Handle broadcast receiver event.
        public override void OnReceive(Context context, Intent intent)
        {
            Toast.MakeText(context, "Received intent!", ToastLength.Short).Show();
        }
    }
}
