/*
 * Wraps a list of Resource entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class ResourceDetails : ServiceDetails
    {
        public List<Resource> Resources { get; set; }
    }
}
