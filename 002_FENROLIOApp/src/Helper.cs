/*
 * Checks login input locally: SubmitLogin rejects an empty user name or password and otherwise
 * reports success, without calling any service.
 */
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace ALNERA.Services
{
    public class Helper
    {
        ALNERAService service = new ALNERAService();
        public Helper()
        {
        }

        public bool SubmitLogin(string UserName, string Password, ref string Message)
        {
            bool isValid=false;
            // Message is assigned in both branches, so any value the caller passed in is always
            // replaced.
            if (UserName.Length == 0 || Password.Length == 0)
            {
                Message = "Username or Password cannot be empty";
            }
            else
            {
                Message = "Login Successful!";
                isValid = true;
            }
            return isValid;
        }
    }
}
