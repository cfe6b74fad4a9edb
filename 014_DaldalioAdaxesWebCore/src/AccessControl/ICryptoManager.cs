/*
 * Hands out an RSA public key and decrypts strings using a public key hash.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface ICryptoManager
	{
		RsaPublicKey GetPublicKey();
		string Decrypt(string encryptedString, int publicKeyHash);
	}
}
