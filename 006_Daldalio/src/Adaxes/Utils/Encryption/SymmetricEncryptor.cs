using System;
using System.Security.Cryptography;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils.Encryption
{
    /// <summary>
    /// Owns the algorithm it is given: Dispose disposes it, so the caller must not use the
    /// algorithm afterwards.
    /// </summary>
    internal class SymmetricEncryptor : IDisposable
    {
        private readonly SymmetricAlgorithm algorithm;

        #region Constructors

        /// <summary>
        /// Initializes new encryptor with the secret key of the <see cref="algorithm"/> length.
        /// </summary>
        /// <param name="algorithm">The symmetric algorithm.</param>
        public SymmetricEncryptor(SymmetricAlgorithm algorithm)
        {
			ExceptionHelper.ThrowIfNull(algorithm, "algorithm");

            this.algorithm = algorithm;
        }

        #endregion

        #region Methods

        #region Public overridden methods

        /// <summary> 
        /// <see cref="M:System.IDisposable.Dispose()"/>
        /// </summary>
        public void Dispose()
        {
            this.algorithm.Dispose();
        }

        #endregion

        /// <summary>
        /// Encrypts the specified data using the current settings of <see cref="algorithm"/>.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <returns>The encrypted data.</returns>
        public byte[] Encrypt(byte[] data)
        {
			ExceptionHelper.ThrowIfNullOrEmpty(data, "data");
            // Each call creates a new transform from the algorithm's current Key and IV. Changing
            // them between calls affects only later calls.
            return Transform(data, this.algorithm.CreateEncryptor());
        }

        /// <summary>
        /// Decrypts specified <paramref name="data"/> with the current settings of <see cref="algorithm"/>.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <returns>The decrypted data.</returns>
        public byte[] Decrypt(byte[] data)
        {
			ExceptionHelper.ThrowIfNullOrEmpty(data, "data");
            return Transform(data, this.algorithm.CreateDecryptor());
        }

        #endregion

        #region Private methods

        private static byte[] Transform(byte[] data, ICryptoTransform transformer)
        {
            // Processes the whole input in one call, adding padding on encrypt and removing it on
            // decrypt. A wrong key or corrupt input throws CryptographicException.
            return transformer.TransformFinalBlock(data, 0, data.Length);
        }

        #endregion
    }
}
