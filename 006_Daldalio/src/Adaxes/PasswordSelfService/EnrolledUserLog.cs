/*
 * Declares a class with no members, data or behavior.
 */
namespace Daldalio.Adaxes.PasswordSelfService
{
    class EnrolledUserLog
    {
    }
}
