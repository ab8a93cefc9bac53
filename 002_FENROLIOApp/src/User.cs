/*
 * A user's details that also serve as a result type, since it extends ServiceDetails: credentials,
 * serial key, store and level IDs, token, language IDs, preferred measure, filter data, hierarchy
 * name and zone code.
 */
namespace ALNERA.Services
{
    public class User : ServiceDetails
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SerialKey { get; set; }        
        public int StoreId { get; set; }
        public int LevelId { get; set; }
        public string Token { get; set; }
        public int LanguageId { get; set; }
        public int PreferredSelectedMeasure { get; set; }
        public FilterData FilterData { get; set; }
        public string hiearachyName { get; set; }
        public string zoneCode { get; set; }
        public int DescLanguageId { get; set; }
        /// <summary>
        /// Explicit empty constructor; every property keeps its default, so numeric IDs start at 0
        /// and the strings and FilterData start null.
        /// </summary>
        public User()
        {
        }
    }
}
