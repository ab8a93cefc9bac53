/*
 * Base result type that implements IServiceDetails and adds IsNetworkAvailable. IsValid starts
 * false and Message null, while IsValidToken and IsNetworkAvailable start true through their
 * backing fields, so a new instance reports a good token and network until something sets them
 * false.
 */
namespace ALNERA.Services
{
    public class ServiceDetails : IServiceDetails
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }

        private bool _isValidToken = true;
        public bool IsValidToken
        {
            get
            {
                return _isValidToken;
            }
            set
            {
                _isValidToken = value;
            }
        }

        private bool _isNetworkAvailable = true;
        public bool IsNetworkAvailable
        {
            get
            {
                return _isNetworkAvailable;
            }
            set
            {
                _isNetworkAvailable = value;
            }
        }
    }
}
