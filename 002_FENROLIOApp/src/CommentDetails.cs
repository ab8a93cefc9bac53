/*
 * Wraps a list of CommentModel entries with the ServiceDetails status fields.
 */
using System.Collections.Generic;

namespace ALNERA.Services
{
    public class CommentDetails : ServiceDetails
    {
        public List<CommentModel> Comments { get; set; }
    }
}
