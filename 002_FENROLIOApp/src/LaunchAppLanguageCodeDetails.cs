/*
 * Wraps a list of LaunchAppLanguageCode entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class LaunchAppLanguageCodeDetails : ServiceDetails
    {        
        public List<LaunchAppLanguageCode> Languages { get; set; }
    }
}
