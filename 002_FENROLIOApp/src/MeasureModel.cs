/*
 * Links a user ID to a measure ID, with an image URL, measure text and an integer display order.
 */
namespace ALNERA.Services
{
    public class MeasureModel
    {
        public string UserId { get; set; }
        public int MeasureId { get; set; }
        public string ImageUrl { get; set; }
        public string MeasureText { get; set; }
        public int DisplayOrder { get; set; }
    }
}
