/*
 * Wraps a list of WhatIfImageModel entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class WhatIfImageDetails : ServiceDetails
    {
        public List<WhatIfImageModel> Images { get; set; }
    }
}
