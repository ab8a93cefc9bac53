/*
 * Shows simple Android alert dialogs for an activity. Each message sits in a centred, black,
 * 18-size TextView with a single OK button. The plain variant's OK does nothing beyond closing the
 * dialog. The session-expiry variant's OK clears the selected menu item and restarts the app at
 * the splash screen. AlertTypeEnum labels the kind of confirmation a caller asks for through
 * ConfirmationAlert.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ALNERA;

namespace ALNERA
{
    public class AlertService : IAlertService
    {
        /// <summary>
        /// Values passed to ConfirmationAlert to say which situation the confirmation is for.
        /// </summary>
        public enum AlertTypeEnum
        {
            ConfirmationAlert,
            ConnectivityCheckAlert,
            QuitAlertOnNoInternet,
            QuitAlertOnUnSavedData,
        }

        /// <summary>
        /// Builds the dialog on the given activity, which must still be alive for Show to attach
        /// its window. Any Java.Lang.Exception during building or showing is caught and dropped, so
        /// the caller carries on without a dialog.
        /// </summary>
        public void ShowAlert(string message, Activity ac)
        {
            try
            {
                var alert = new AlertDialog.Builder(ac);

                var textView = new TextView(ac);
                textView.Text = message;
                textView.SetPadding(10, 25, 10, 10);
                textView.Gravity = GravityFlags.Center;

                alert.SetView(textView);

                textView.SetTextColor(Color.Black);
                textView.TextSize = 18;

                // An empty handler still gives the dialog an OK button, and tapping it closes the
                // dialog.
                alert.SetPositiveButton("OK", (senderAlert, args) =>
                {
                });

                Dialog dialog = alert.Create();
                dialog.Show();
            }
            catch (Java.Lang.Exception)
            { }
        }

        /// <summary>
        /// Same layout as ShowAlert, but OK sends the user back through the splash screen.
        /// </summary>
        public void ShowAlertForSessionExpire(string message, Activity ac)
        {
            try
            {
                var alert = new AlertDialog.Builder(ac);

                var textView = new TextView(ac);
                textView.Text = message;
                textView.SetPadding(10, 25, 10, 10);
                textView.Gravity = GravityFlags.Center;

                alert.SetView(textView);

                textView.SetTextColor(Color.Black);
                textView.TextSize = 18;

                alert.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    // Clearing the static menu selection stops the restarted flow from reopening
                    // the previous menu entry.
                    App.selectedMenuItem = String.Empty;
                    Intent intent = new Intent(Application.Context, typeof(ALNERA.Android.Activities.SplashscreenActivity));
                    // NewTask is needed because the intent is started from the application
                    // context, not from an activity.
                    intent.AddFlags(ActivityFlags.NewTask);                    
             
                    Application.Context.StartActivity(intent);
                });

                AlertDialog dialog = alert.Create();
                dialog.Show();
            }
            catch (Java.Lang.Exception)
            { }
        }


        /// <summary>
        /// Same dialog as ShowAlert but without the try/catch, so exceptions from Create or Show
        /// reach the caller.
        /// </summary>
        public void ShowAlertWithoutHeader(string message, Activity ac)
        {
            var alert = new AlertDialog.Builder(ac);

            var textView = new TextView(ac);
            textView.Text = message;
            textView.SetPadding(10, 25, 10, 10);
            textView.Gravity = GravityFlags.Center;

            alert.SetView(textView);

            textView.SetTextColor(Color.Black);
            textView.TextSize = 18;

            alert.SetPositiveButton("OK", (senderAlert, args) =>
            {
            });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        public void ConfirmationAlert(string message, AlertTypeEnum alertType)
        {
        }
    }

}
