/*
 * Declares a two-way mapping between an authentication token and its encrypted string form.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAuthenticationTokenEncryptor
    {
        string Encrypt(AuthenticationToken token);

        AuthenticationToken Decrypt(string encryptedData);
    }
}
