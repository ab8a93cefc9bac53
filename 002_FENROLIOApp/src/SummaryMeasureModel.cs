/*
 * One summary row: a name, an hourorder string, twenty-five fixed measure columns from measurE1 to
 * measurE25, and a SummaryRows string list. The properties fix the column count, so a row holds at
 * most 25 measure values and any value past the 25th has no property to land in.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class SummaryMeasureModel
    {
        public string name { get; set; }
        public string hourorder { get; set; }
        /// <summary>
        /// Columns are numbered from 1 and spelled with this exact casing, so any code that picks a
        /// column by building its name must match measurE plus the number.
        /// </summary>
        public string measurE1 { get; set; }
        public string measurE2 { get; set; }
        public string measurE3 { get; set; }
        public string measurE4 { get; set; }
        public string measurE5 { get; set; }
        public string measurE6 { get; set; }
        public string measurE7 { get; set; }
        public string measurE8 { get; set; }
        public string measurE9 { get; set; }
        public string measurE10 { get; set; }
        public string measurE11 { get; set; }
        public string measurE12 { get; set; }
        public string measurE13 { get; set; }
        public string measurE14 { get; set; }
        public string measurE15 { get; set; }
        public string measurE16 { get; set; }
        public string measurE17 { get; set; }
        public string measurE18 { get; set; }
        public string measurE19 { get; set; }
        public string measurE20 { get; set; }
        public string measurE21 { get; set; }
        public string measurE22 { get; set; }
        public string measurE23 { get; set; }
        public string measurE24 { get; set; }
        public string measurE25 { get; set; }
        /// <summary>
        /// SummaryRows is separate from the numbered columns, and nothing here fills it from them.
        /// </summary>
        public List<string> SummaryRows { get; set; }
    }
}
