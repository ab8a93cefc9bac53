/*
 * Pairs a list of LeagueHeaderModel entries with LeagueMeasureModel rows, plus the ServiceDetails
 * status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class LeagueDetails : ServiceDetails
    {
        
        public List<LeagueHeaderModel> leagueHeader { get; set; }
        public List<LeagueMeasureModel> leagueMeasure { get; set; }

    }
}
