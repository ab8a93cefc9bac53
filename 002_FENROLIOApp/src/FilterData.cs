/*
 * Extends ServiceDetails with hierarchy, level, store-count and filter-visibility values, all
 * plain settable properties.
 */
namespace ALNERA.Services
{
    /// <summary>
    /// Filter Data
    /// </summary>
    public class FilterData : ServiceDetails
    {
        public int HierarchyID { get; set; }

        public bool ShowFilter { get; set; }

        public int TotalStoreCount { get; set; }

        public int LevelID { get; set; }
    }
}
