/*
 * Carries a version number and mobile platform string in the Model sub-namespace.
 */
namespace ALNERA.Services.Model
{
    public class LaunchAppHeader
    {
        public string VersionNo { get; set; }
        public string MobilePlatform { get; set; }
    }
}
