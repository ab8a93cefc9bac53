/*
 * Pairs a measure name with its text as two strings.
 */
namespace ALNERA.Services
{
    public class LeagueHeaderModel
    {
        public string measurename { get; set; }
        public string measuretext { get; set; }
    }
}
