namespace ALNERA.Services.Common
{
    /// <summary>
    /// this interface is to check whether internet is available or not
    /// </summary>
    public interface IInternetAvailability
    {
        void AlertNoInternetConnection();

        /// <summary>
        /// No host is passed in, so each implementation picks which one to check.
        /// </summary>
        bool IsHostReachable();
    }
}
