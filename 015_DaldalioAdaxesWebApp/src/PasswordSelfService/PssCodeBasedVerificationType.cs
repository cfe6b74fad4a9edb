/*
 * Channels over which a password self-service verification code is delivered.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    public enum PssCodeBasedVerificationType
    {
        Sms,
        Email,
    }
}
