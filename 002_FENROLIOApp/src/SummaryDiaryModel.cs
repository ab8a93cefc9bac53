/*
 * One diary row with fromdate, todate and commentname as strings.
 */
namespace ALNERA.Services
{
    public class SummaryDiaryModel
    {
        public string fromdate { get; set; }
        public string todate { get; set; }
        public string commentname { get; set; }
    }
}
