/*
 * Wraps a list of MeasureModel entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class MeasuresDetails : ServiceDetails
    {
        public List<MeasureModel> Measures { get; set; }
    }
}
