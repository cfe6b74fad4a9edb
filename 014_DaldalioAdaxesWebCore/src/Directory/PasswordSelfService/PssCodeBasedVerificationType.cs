/*
 * Channels for code-based verification in password self-service: SMS or email.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public enum PssCodeBasedVerificationType
    {
        Sms,
        Email
    }
}
