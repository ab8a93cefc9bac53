/*
 * Wraps a list of StatusModel rows with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class StatusDetails : ServiceDetails
    {
        public List<StatusModel> StatusList { get; set; }
    }
}
