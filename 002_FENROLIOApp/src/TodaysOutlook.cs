/*
 * Holds an integer ID with a name and a value string.
 */
namespace ALNERA.Services
{
    public class TodaysOutlook
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
