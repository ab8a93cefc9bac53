/*
 * Holds summary header entries, measure rows and diary rows as three lists, plus the
 * ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class SummaryDetails : ServiceDetails
    {
        public List<SummaryHeaderModel> summaryHeader { get; set; }
        public List<SummaryMeasureModel> summaryMeasure { get; set; }
        public List<SummaryDiaryModel> summarydiary { get; set; }
    }
}
