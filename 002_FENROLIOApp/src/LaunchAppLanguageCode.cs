/*
 * Describes one language choice by integer ID, name and display name.
 */
namespace ALNERA.Services
{
    public class LaunchAppLanguageCode
    {
        public int LanguageID { get; set; }
        public string LanguageName { get; set; }
        public string DisplayName { get; set; }
    }
}
