/*
 * Shows a 24-hour time picker in a dialog fragment. It passes the picked hour and minute, on
 * today's date with zero seconds, to the callback given to NewInstance.
 */
using System;
using Android.App;
using Android.OS;

namespace ALNERA.Android.Activities
{
    /// <summary>
    /// Time picker dialog that hands the picked time to its caller.
    /// </summary>
    public class Timer : DialogFragment
    {
        public static readonly string TAG = typeof(Timer).Name.ToUpper();

        Action<DateTime> timeSelectedHandler = delegate { };

        public static Timer NewInstance(Action<DateTime> onTimeSelected)
        {
            Timer timer = new Timer();
            timer.timeSelectedHandler = onTimeSelected;
            return timer;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The date is read once, when the dialog is built, so a time picked after midnight
            // still carries the earlier day.
            DateTime now = DateTime.Now;
            return new TimePickerDialog(Activity, (sender, e) =>
            {
                timeSelectedHandler(new DateTime(now.Year, now.Month, now.Day, e.HourOfDay, e.Minute, 0));
            }, now.Hour, now.Minute, true);
        }
    }
}
