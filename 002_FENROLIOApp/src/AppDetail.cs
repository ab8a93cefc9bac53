/*
 * Plain data holder for one app version string, with an explicit empty constructor.
 */
namespace ALNERA.Services
{
    public class AppDetail
    {
        public AppDetail() { }
        public string appVersion { get; set; }
    }
}
