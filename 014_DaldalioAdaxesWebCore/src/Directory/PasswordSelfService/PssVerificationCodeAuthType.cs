/*
 * Channel used to deliver a password self-service verification code: SMS or email.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public enum PssVerificationCodeAuthType
    {
        Sms,
        Email
    }
}
