/*
 * One outlook row: ID, measure name and value, date and hour ranges as strings, an image URL, an
 * rtext string and an extn flag.
 */
namespace ALNERA.Services
{
    public class OutlookForTodayModel
    {
        public int Id { get; set; }
        public string measurename { get; set; }
        public string measurevalue { get; set; }
        public string daterange { get; set; }
        public string hourrange { get; set; }
        public string ImageUrl { get; set; }
        public string rtext { get; set; }
        public bool extn { get; set; }
    }
}
