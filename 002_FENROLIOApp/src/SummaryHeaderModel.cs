/*
 * Pairs a measure name with its text, the same shape as LeagueHeaderModel.
 */
namespace ALNERA.Services
{
    public  class SummaryHeaderModel
    {
        public string measurename { get; set; }
        public string measuretext { get; set; }
    }
}
