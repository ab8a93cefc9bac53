/*
 * Wraps a list of StoreModel entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class StoreDetails : ServiceDetails
    {
        public List<StoreModel> Stores { get; set; }
    }
}
