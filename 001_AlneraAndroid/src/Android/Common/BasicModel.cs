/*
 * A model with a single settable string property named value.
 */
namespace ALNERA.Android.Common
{
    public class BasicModel
    {
        public string value { get; set; }
    }
}
