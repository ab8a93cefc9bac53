/*
 * Holds app-wide static state. SerialKey, Username, Password, RememberPassword and
 * LastLoggedInLanguage are stored in the default SharedPreferences through SetUserDefaults and
 * GetUserDefaults. Each read or write goes straight to preferences. The other properties are plain
 * in-memory statics that are lost when the process ends. Serial key and token values are also
 * copied into AppSession whenever they are read or written here.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Content;
using ALNERA.Services;

namespace ALNERA
{
    public static class App
    {
        /// <summary>
        /// Each member's ToString() is the SharedPreferences key, so renaming a member makes values
        /// saved under the old name unreachable.
        /// </summary>
        public enum enUserDefaults
        {
            Token,
            SerialKey,
            Username,
            Password,
            RememberPassword,
            SelectedMeasures,
            LanguageID
        }

        public static MenuDetails AppMenuDetails { get; set; }

        public static string SerialKey
        {
            get
            {
                return GetUserDefaults(ALNERA.App.enUserDefaults.SerialKey);
            }

            set
            {
                SetUserDefaults(ALNERA.App.enUserDefaults.SerialKey, value);
            }
        }

        public static string Username
        {
            get
            {
                return GetUserDefaults(ALNERA.App.enUserDefaults.Username);
            }

            set
            {
                SetUserDefaults(ALNERA.App.enUserDefaults.Username, value);
            }
        }

        public static string Password
        {
            get
            {
                return GetUserDefaults(ALNERA.App.enUserDefaults.Password);
            }

            set
            {
                SetUserDefaults(ALNERA.App.enUserDefaults.Password, value);
            }
        }

        public static string RememberPassword
        {
            get
            {
                return GetUserDefaults(ALNERA.App.enUserDefaults.RememberPassword);
            }

            set
            {
                SetUserDefaults(ALNERA.App.enUserDefaults.RememberPassword, value);
            }
        }

        /// <summary>
        /// Like the other auto-properties below, this lives only in memory and is never written to
        /// preferences.
        /// </summary>
        public static string selectedMenuItem { get; set; }

        public static string SelectedMenuValue { get; set; }

        public static bool SessionValid { get; set; }

        public static string GoogleAssitantMenuItem { get; set; }

        public static LeagueDetails leagueDetails { get; set; }

        public static SummaryDetails summaryDetails { get; set; }

        /// <summary>
        /// First mirrors SerialKey into AppSession.SerialKey, or Token into AppSession.User.Token,
        /// which needs AppSession.User to be non-null. Then it saves the value under the enum name.
        /// </summary>
        private static void SetUserDefaults(enUserDefaults key, string value)
        {
            switch (key)
            {
                case (enUserDefaults.SerialKey):
                    {
                        AppSession.SerialKey = value;
                        break;
                    }
                case (enUserDefaults.Token):
                    {
                        AppSession.User.Token = value;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            var editor = prefs.Edit();

            editor.PutString(key.ToString(), value);
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background, so a GetUserDefaults call right after sees the new value.
            editor.Apply();
        }
        public static string LastStoreID { get; set; }

        

        /// <summary>
        /// A key that was never stored yields "" and never null. Reading SerialKey or Token also
        /// overwrites the AppSession copy with the stored value, even when that value is "".
        /// </summary>
        private static string GetUserDefaults(enUserDefaults key)
        {
            string value = string.Empty;

            var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);

            if (key == enUserDefaults.SerialKey)
            {
                string sKey = prefs.GetString(key.ToString(), "");
                AppSession.SerialKey = sKey;

                value = sKey;
            }

            else if (key == enUserDefaults.Token)
            {
                value = AppSession.User.Token = prefs.GetString(key.ToString(), "");
            }
            else
            {
                value = prefs.GetString(key.ToString(), "");
            }

            return value;
        }
        /// <summary>
        /// Stored under the LanguageID key, although the property name differs.
        /// </summary>
        public static string LastLoggedInLanguage
        {
            get
            {
                return GetUserDefaults(ALNERA.App.enUserDefaults.LanguageID);
            }

            set
            {
                SetUserDefaults(ALNERA.App.enUserDefaults.LanguageID, value);
            }
        }
    }

} //ns end
