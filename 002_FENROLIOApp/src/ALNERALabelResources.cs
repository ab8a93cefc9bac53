/*
 * Keeps label and display text as static string properties, so one set of values is shared by
 * every caller in the process. Nothing here assigns them, so each reads as null until other code
 * sets it. A later assignment replaces the text for all readers at once.
 */
namespace ALNERA.Services
{
    public static class ALNERALabelResources
    {
        public static string MENU { get; set; }

        public static string FOOTERTEXT { get; set; }

        public static string IMPROVEMENTSAMEDAYLASTWEEK { get; set; }
        
        public static string IMPROVEMENTSAMEDAYLASTYEAR { get; set; }
        
        public static string DATE { get; set; }
        
        public static string YESTERDAY { get; set; }

        public static string TRAFFICOUTLOOKTODAY { get; set; }
        
        public static string LOWESTCONVERSIONRATEHOUR { get; set; }
        
        public static string HIGHESTRAFFICHOUR { get; set; }
        
        public static string RECORDCONVERSIONRATE { get; set; }

        public static string NOMESSAGE { get; set; }

        public static string ENTERPHONENUMBER { get; set; }

        public static string SEND { get; set; }

        public static string ADD { get; set; }

        public static string SELECTADATETHISWEEK { get; set; }

        public static string SELECTCATEGORY { get; set; }

        public static string SELECTCOMMENT { get; set; }

        public static string ADDTEXT { get; set; }

        public static string CHANGETHEPREFERREDSTORE { get; set; }

        public static string CHANGETHEMEASURES { get; set; }

        public static string CHANGETODAYSOUTLOOK { get; set; }

        public static string CHANGEMENU { get; set; }

        /// <summary>
        /// LASTDATE holds text, not a DateTime, so any date formatting has to happen before the
        /// value is assigned.
        /// </summary>
        public static string LASTDATE { get; set; }
    }
}
