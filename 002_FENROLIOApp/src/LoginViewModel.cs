/*
 * Declares an empty class with no members, state or behaviour.
 */
namespace ALNERA.Services
{
    public class LoginViewModel
    {
    }
}
