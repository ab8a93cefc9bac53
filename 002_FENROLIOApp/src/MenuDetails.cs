/*
 * Wraps a list of MenuModel entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class MenuDetails : ServiceDetails
    {
        public List<MenuModel> Menus { get; set; }
    }
}
