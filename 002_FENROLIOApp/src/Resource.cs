/*
 * One resource entry: integer ID, name, value and image URL, with languageID kept as a string.
 */
namespace ALNERA.Services
{
    public class Resource
    {
        public int resourceID { get; set; }
        public string resourceName { get; set; }
        public string resourceValue { get; set; }
        public string imageURL { get; set; }
        public string languageID { get; set; }
    }
}
