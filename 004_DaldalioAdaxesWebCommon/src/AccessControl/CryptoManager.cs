/*
 * Keeps one RSA key pair in a named machine-level key container. GetPublicKey exports its public
 * half for clients, and Decrypt turns base64 ciphertext made with that key back into UTF-8 text.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;
namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	using System;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web;

	public class CryptoManager : ICryptoManager
	{
		private const string keyContainerName = "Daldalio.Adaxes.WebUI.CryptKeys";

		public RsaPublicKey GetPublicKey()
		{
			RsaPublicKey pubKey;

			using (RSA rsa = this.CreateRsaAlgorithm())
			{
				pubKey = new RsaPublicKey(rsa);
			}

			return pubKey;
		}

		public string Decrypt(string encryptedString)
		{
			string decryptedString;

			using (RSACryptoServiceProvider rsa = this.CreateRsaAlgorithm())
			{
				byte[] data = Convert.FromBase64String(encryptedString);

				// Passing false selects PKCS#1 v1.5 padding rather than OAEP, so clients must
				// encrypt with the same padding.
				byte[] decryptedData = rsa.Decrypt(data, false);
				decryptedString = Encoding.UTF8.GetString(decryptedData);
			}

			return decryptedString;
		}

		private RSACryptoServiceProvider CreateRsaAlgorithm()
		{
			// Because the container is named and machine-wide, each instance opens the same stored
			// key pair rather than generating a fresh one.
			return new RSACryptoServiceProvider(new CspParameters
			{
				Flags = CspProviderFlags.UseMachineKeyStore,
				KeyContainerName = keyContainerName,
			});
		}
	}
}
