/*
 * Wraps a list of PreferenceName entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class PreferenceNames : ServiceDetails
    {
        public List<PreferenceName> Names { get; set; }
    }
}
