/*
 * Shares process-wide static state: a serial key, token and selected language ID, plus a single
 * User, AppInfo, resource, preferred-name, callback and launch-language object. These are plain
 * static auto-properties, so every caller reads and overwrites the same copy with no locking.
 */
namespace ALNERA.Services
{
    public static class AppSession
    {
        /// <summary>
        /// Values run from 0 to 3 in declaration order, so inserting or reordering members shifts
        /// every later number.
        /// </summary>
        public enum enUserDefaults : int
        {
            Token = 0,
            SerialKey,
            UniqueKey,
            eId
        }

        public static string SerialKey { get; set; }
        public static string Token { get; set; }
        public static string SelectedLanguageID { get; set; }
        public static User User { get; set; }
        public static AppInfo appInfo { get; set; }
        public static ResourceDetails ResourceDetail { get; set; }
        public static PreferenceNames PreferredNames { get; set; }
        public static RequestCallBack RequestCallback { get; set; }
        public static LaunchAppLanguageCodeDetails LaunchLanguageDetail { get; set; }
    }
}
