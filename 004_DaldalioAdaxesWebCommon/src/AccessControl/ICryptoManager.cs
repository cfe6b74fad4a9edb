/*
 * Hands out an RSA public key and decrypts strings encrypted with its private half.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;
namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public interface ICryptoManager
	{
		RsaPublicKey GetPublicKey();

		string Decrypt(string encryptedString);
	}
}
