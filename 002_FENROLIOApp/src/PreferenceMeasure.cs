namespace ALNERA.Services
{
    /// <summary>
    /// Preference Measure
    /// </summary>
    public class PreferenceMeasure : ServiceDetails
    {
        /// <summary>
        /// Reads 0 when never set, the same as an explicit zero.
        /// </summary>
        public int PreferencesValue { get; set; }
    }
}
