using System;
using System.Security.Cryptography;
using System.Text;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AccessControl
{
	/// <summary>
	/// The RSA key pair lives in a named machine key container, so every process on the host uses
	/// the same key.
	/// </summary>
	[ServiceRegistration(typeof(ICryptoManager))]
	public class CryptoManager : ICryptoManager
	{
		private const string keyContainerName = "Daldalio.Adaxes.WebUI.CryptKeys";


		public RsaPublicKey GetPublicKey()
		{
			using (RSA algorithm = CreateRsaAlgorithm())
			{
				return RsaPublicKey.Create(algorithm);
			}
		}

		/// <summary>
		/// Decrypts base64 OAEP ciphertext into UTF-8 text. Invalid base64 throws before decryption
		/// is tried. When decryption fails and the caller's key hash differs from the current key,
		/// RsaKeyWasUpdatedException is thrown; otherwise the original error is rethrown.
		/// </summary>
		public string Decrypt(string encryptedString, int publicKeyHash)
		{
			string str;

			using (RSACryptoServiceProvider algorithm = CreateRsaAlgorithm())
			{
				byte[] encryptedBytes = Convert.FromBase64String(encryptedString);

				byte[] bytes;

				try
				{
					// NOTE: we must use OAEP padding.
					bytes = algorithm.Decrypt(encryptedBytes, true);
				}
				catch (CryptographicException)
				{
					RsaPublicKey currentPubKey = RsaPublicKey.Create(algorithm);
					if (publicKeyHash != currentPubKey.ToDto().Hash)
					{
						throw new RsaKeyWasUpdatedException(Strings.AdaxesServiceWasUpdatedError);
					}

					throw;
				}

				str = Encoding.UTF8.GetString(bytes);
			}

			return str;
		}


		#region Private Methods

		/// <summary>
		/// Opens the container's key, or creates a 2048-bit one. A stored key smaller than 2048
		/// bits is deleted and replaced, after which data encrypted with the old key cannot be
		/// decrypted.
		/// </summary>
		private static RSACryptoServiceProvider CreateRsaAlgorithm()
		{
			CspParameters parameters = new CspParameters();

			// Use the computer's store instead of the user's store.
			parameters.Flags = CspProviderFlags.UseMachineKeyStore;

			// Use the key container name, not the key pair name.
			parameters.KeyContainerName = keyContainerName;

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048, parameters);

			// Check if a security vulnerability is possible (stored KeySize < 2048)
			if (rsa.KeySize < 2048)
			{
				// Delete stored insecure keys from the machine key store
				rsa.PersistKeyInCsp = false;
				rsa.Clear();
				rsa.Dispose();

				// Create new RSA object
				rsa = new RSACryptoServiceProvider(2048, parameters);
			}

			return rsa;
		}

		#endregion // Private Methods
	}
}
