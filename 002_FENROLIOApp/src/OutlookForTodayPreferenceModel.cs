/*
 * One preference option: ID, name and value, with IsDefault held as an int rather than a bool.
 */
namespace ALNERA.Services
{
    public class OutlookForTodayPreferenceModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int IsDefault { get; set; }
    }
}
