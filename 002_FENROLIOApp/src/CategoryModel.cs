/*
 * Pairs a category's integer ID with its name.
 */
namespace ALNERA.Services
{
    public class CategoryModel
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
    }
}
