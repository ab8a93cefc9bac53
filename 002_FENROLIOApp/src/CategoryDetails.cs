/*
 * Wraps a list of CategoryModel entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public  class CategoryDetails : ServiceDetails
    {
        public List<CategoryModel> Categories { get; set; }
    }
}
