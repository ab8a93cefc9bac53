/*
 * Extends the shared status fields of ServiceDetails with a list of AppInfoDetail entries.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class AppInfo : ServiceDetails
    {        
        public List<AppInfoDetail> AppInfoDetail { get; set; }
    }
}
