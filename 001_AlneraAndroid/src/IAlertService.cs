/*
 * Declares message alerts shown on an Activity, plus a confirmation alert selected by
 * AlertTypeEnum.
 */
using Android.App;
using static ALNERA.AlertService;

namespace ALNERA
{
   public interface IAlertService
    {
        void ShowAlert(string message, Activity ac);
        void ShowAlertWithoutHeader(string message, Activity ac);
        void ConfirmationAlert(string message, AlertTypeEnum alertType);
    }
}
