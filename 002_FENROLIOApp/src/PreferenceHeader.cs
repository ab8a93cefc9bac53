/*
 * Pairs a user name with a preferences name as two plain strings.
 */
using Newtonsoft.Json.Serialization;

namespace ALNERA.Services
{
    public class  PreferenceHeader
    {
        public string UserName { get; set; }
        public string PreferencesName { get; set; }
    }
}
