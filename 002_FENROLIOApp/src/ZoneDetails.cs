/*
 * Holds a list of zones on top of ServiceDetails. Each zone has ids, a code, a name, a no-data
 * message and a ShowPage number.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    /// <summary>
    /// Zone Details
    /// </summary>
    public class ZoneDetails : ServiceDetails
    {
        public List<ZoneModel> Zones { get; set; }
    }

    public class ZoneModel
    {
        public int OrdId { get; set; }

        public int ZoneId { get; set; }

        public string ZoneCode { get; set; }

        public string Zonename { get; set; }

        public string NoDataMsg { get; set; }

        public int ShowPage { get; set; }
    }
}
