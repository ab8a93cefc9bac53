/*
 * One settings row: an integer ID with a name and a string value.
 */
namespace ALNERA.Services
{
    public class AppSettingModel
    {
        public int SETTINGSID { get; set; }
        public string SETTINGSNAME { get; set; }
        public string SETTINGSVALUE { get; set; }
    }
}
