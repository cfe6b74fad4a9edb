/*
 * Creates a self password reset session from a username, a cookie and an RSA signature key.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    public delegate SelfPasswordResetSession SelfPasswordResetSessionCreator(string username,
        string cookie, RsaPublicKey signatureKey);
}
