/*
 * Holds OutlookForTodayModel rows in ToList and preference rows in Preferences, plus the
 * ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class OutlookForTodayDetails : ServiceDetails
    {
        public List<OutlookForTodayModel> ToList { get; set; }
        public List<OutlookForTodayPreferenceModel> Preferences { get; set; }

    }
}
