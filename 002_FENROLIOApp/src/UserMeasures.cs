/*
 * Links a user ID to a measure ID, with its own row ID, an image URL and an integer display order.
 */
namespace ALNERA.Services
{
    public class UserMeasures
    {
        public int UserMeasuresID { get; set; }
        public string UserID { get; set; }
        public int MeasureID { get; set; }
        public string ImageUrl { get; set; }
        public int DisplayOrder { get; set; }
    }
}
