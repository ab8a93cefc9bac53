/*
 * Holds one diary entry (hierarchy ID, date, comment ID, notes, user) and a FromTicks/ToTicks
 * range as strings, plus the ServiceDetails status fields.
 */
namespace ALNERA.Services
{
    public class DiaryDetails : ServiceDetails
    {
        public int EntryHierarchyID { get; set; }
        public string EntryDate { get; set; }
        public int EntryCommentId { get; set; }
        public string EntryNotes { get; set; }
        public string UserName { get; set; }
        public string FromTicks { get; set; }
        public string ToTicks { get; set; }
    }
}
