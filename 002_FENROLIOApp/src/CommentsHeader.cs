/*
 * Carries a store ID, language ID, user name and category ID, the last held as a string rather
 * than an int.
 */
namespace ALNERA.Services
{
    public class CommentsHeader
    {
        public int StoreId { get; set; }
        public int LanguageId { get; set; }
        public string UserName { get; set; }
        public string CategoryId { get; set; }
    }
}
