/*
 * One league row: an integer position, then STORE, CNRATE, TRAFFIC, ATV and TYPE as strings, and a
 * SummaryRows list of strings.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class LeagueMeasureModel
    {
        public int POSITION { get; set; }
        public string STORE { get; set; }
        public string CNRATE { get; set; }
        public string TRAFFIC { get; set; }
        public string ATV { get; set; }
        public string TYPE { get; set; }

        public List<string> SummaryRows { get; set; }
    }
}
