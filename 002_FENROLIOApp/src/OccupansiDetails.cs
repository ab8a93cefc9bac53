/*
 * Shapes an occupancy response as three lists on top of ServiceDetails: header rows per zone,
 * graph points over time, and event entries. The types only hold data, and the lowercase property
 * names are kept as they stand.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    /// <summary>
    /// Occupansi Details
    /// </summary>
    public class OccupansiDetails : ServiceDetails
    {
        /// <summary>
        /// Each list is null until assigned, so readers must check for null before iterating.
        /// </summary>
        public List<OccHeaderModel> occHeader { get; set; }

        public List<OccGraphModel> occGraph { get; set; }

        public List<OccEventModel> occEvent { get; set; }
    }

    public class OccHeaderModel
    {

        public string zoneName { get; set; }

        public string countRefreshed { get; set; }

        public int occupancy { get; set; }

        public string colour { get; set; }
        
        public int colourId { get; set; }

        public string hierarchyName { get; set; }

        public string nODATAMESSAGE { get; set; }

        public int ShowPage { get; set; }
    }

    public class OccGraphModel
    {
        public int sNo { get; set; }

        /// <summary>
        /// This is a float, while the header row's occupancy is an int.
        /// </summary>
        public float occupancy { get; set; }

        public string atTime { get; set; }

        public string barColour { get; set; }
    }

    public class OccEventModel
    {
        public string eventCreated { get; set; }

        public string eventMessage { get; set; }

        public string description { get; set; }
    }
}
