/*
 * Holds a unique key and a token and turns them into a header dictionary.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class ServiceHeader
    {
        public string UniqueKey { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Builds a new dictionary on each read with the keys UniqueKey and Token; null values are
        /// stored as they are, and because each read returns a fresh dictionary, changes to it
        /// never reach this object.
        /// </summary>
        public Dictionary<string, string> ToDictionary
        {
            get
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("UniqueKey", UniqueKey);                
                header.Add("Token", Token);                
                return header;
            }
        }
    }
}
