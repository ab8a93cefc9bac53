/*
 * Contract for result objects: a validity flag, a message and a token-validity flag, each readable
 * and writable.
 */
namespace ALNERA.Services
{
    public interface IServiceDetails
    {        
        bool IsValid
        {
            get;
            set;
        }
        string Message
        {
            get;
            set;
        }
        bool IsValidToken
        {
            get;
            set;
        }
    }
}
