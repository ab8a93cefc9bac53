/*
 * Holds a response for today's statistics on top of ServiceDetails. It has a list of header rows
 * with measure names, values and flags, and a list of hourly traffic rows.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    /// <summary>
    /// ALNERA - TodaysStats Details
    /// </summary>
    public class TodaysStatsDetails : ServiceDetails
    {
        public List<TodaysStatsHeaderModel> nearTimeHeader { get; set; }
        public List<TodaysStatsMeasureModel> nearTimeMeasure { get; set; }
    }

    public class TodaysStatsHeaderModel
    {
        public string lastHour { get; set; }

        public string measureName { get; set; }

        public string value { get; set; }

        /// <summary>
        /// showMenu and hasRows are ints rather than bools, and no meaning for their values is set
        /// here.
        /// </summary>
        public int showMenu { get; set; }

        public int hasRows { get; set; }

        public string noDataMessage { get; set; }

    }

    public class TodaysStatsMeasureModel
    {
        public string time { get; set; }

        public string traffic { get; set; }

        /// <summary>
        /// Because hourorder is a string, a sort on it compares text, so "10" comes before "9".
        /// </summary>
        public string hourorder { get; set; }
    }
}
