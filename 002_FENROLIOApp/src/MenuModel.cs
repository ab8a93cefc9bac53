/*
 * One menu entry: ID, name, value, image URL and language ID, plus an IsEnabled flag.
 */
namespace ALNERA.Services
{
    public class MenuModel
    {
        public int MenuID { get; set; }
        public string MenuName { get; set; }
        public string MenuValue { get; set; }
        public string ImageURL { get; set; }
        public int LanguageID { get; set; }
        public bool IsEnabled { get; set; }
    }
}
