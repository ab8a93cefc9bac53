/*
 * Pairs a comment's integer ID with its name.
 */
namespace ALNERA.Services
{
    public class CommentModel
    {
        public int CommentId { get; set; }
        public string CommentName { get; set; }
    }
}
