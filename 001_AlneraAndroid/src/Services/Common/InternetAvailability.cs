/*
 * Reports whether the device has an active network connection through the Android
 * ConnectivityManager, caching the last answer in IsConnected. It can also pass a fixed
 * no-internet message to an AlertService it creates in its constructor, as a
 * ConnectivityCheckAlert confirmation.
 */
using Android.App;
using Android.Net;
using ALNERA;

namespace ALNERA.Services.Common
{
    public class InternetAvailability : IInternetAvailability
    {
        private ConnectivityManager _connectivityManager;
        private readonly IAlertService alertingService;

        public InternetAvailability()
        {
            alertingService = new AlertService();
        }

        public void AlertNoInternetConnection()
        {
            string message = "ALNERA requires an active Internet connection for login and use. Please verify your device network settings and connection.";
            this.alertingService.ConfirmationAlert(message, AlertService.AlertTypeEnum.ConnectivityCheckAlert);
        }

        protected ConnectivityManager ConnectivityManager
        {
            get
            {
                // Fetched from the system once, on first use, then reused.
                _connectivityManager = _connectivityManager ?? (ConnectivityManager)Application.Context.GetSystemService(Application.ConnectivityService);
                return _connectivityManager;
            }
        }
        public bool IsConnected { get; set; }
        /// <summary>
        /// Gives the same result as CheckNetworkConnection; no host is contacted.
        /// </summary>
        public bool IsHostReachable()
        {
            if (!this.CheckNetworkConnection())
                return false;
            return true;
        }

        /// <summary>
        /// Returns false when there is no active network (null) or it is not connected. The result
        /// is also stored in IsConnected as a side effect.
        /// </summary>
        public bool CheckNetworkConnection()
        {
            NetworkInfo activeNetworkInfo = ConnectivityManager.ActiveNetworkInfo;
            if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }
            return IsConnected;
        }
    }
}
