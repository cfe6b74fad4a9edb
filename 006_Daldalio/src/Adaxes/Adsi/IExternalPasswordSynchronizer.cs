/*
 * Declares resetting a password externally, given the new password and a synchronization context.
 */
namespace Daldalio.Adaxes.Adsi
{
    interface IExternalPasswordSynchronizer
    {
        void ResetPassword(string newPassword, SynchronizePasswordContext context);
    }
}
