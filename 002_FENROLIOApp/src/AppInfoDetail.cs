/*
 * Describes one app version entry: its number, release date and description as strings, a root
 * URL, and isActive and isForceUpdate flags.
 */
namespace ALNERA.Services
{
    public class AppInfoDetail
    {
        public int id { get; set; }
        public string versionNo { get; set; }
        public string releaseDate { get; set; }
        public string description { get; set; }
        public string rootURL { get; set; }
        public bool isActive { get; set; }
        public bool isForceUpdate { get; set; }
    }
}
