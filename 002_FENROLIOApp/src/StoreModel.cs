/*
 * One hierarchy node: label text, hierarchy ID and name, and integer level, level order and
 * relative level.
 */
namespace ALNERA.Services
{
    public class StoreModel
    {
        public string labelText { get; set; }
        public int hierarchyID { get; set; }
        public string hierarchyName { get; set; }
        public int levelID { get; set; }
        public int levelOrderID { get; set; }
        public int relativeLevel { get; set; }
    }
}
