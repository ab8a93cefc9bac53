/*
 * Groups store ID and language ID with user name, RepDate, menu name, device platform, zone code
 * and a separate DescLanguageId.
 */
namespace ALNERA.Services
{
    public class StoresHeader
    {
        public int StoreId { get; set; }
        public int LanguageId { get; set; }
        public string UserName { get; set; }
        public string RepDate { get; set; }        
        public string MenuName { get; set; }
        public string DevicePlatform { get; set; }
        public string ZoneCode { get; set; }
        public int DescLanguageId { get; set; }
    }
}
