using System;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils.Encryption
{
    /// <summary>
    /// Represents encryption data.
    /// </summary>
    public abstract class EncryptionData
    {
        /// <summary>
        /// Both arrays are kept as given, not copied, and the getters return the same instances.
        /// Changes made through either reference change the stored values.
        /// </summary>
        private byte[] initializationVector;
        private byte[] secretKey;

        /// <summary>
        /// Returns the length of the initialization vector.
        /// </summary>
        /// <returns>Initialization vector length.</returns>
        public abstract int GetInitializationVectorLength();

        /// <summary>
        /// Returns the length of the secret key.
        /// </summary>
        /// <returns>Secret key length.</returns>
        public abstract int GetKeyLength();

        #region Properties

        /// <summary>
        /// Gets or sets the initialization vector.
        /// </summary>
		/// <exception cref="ArgumentNullException">The specified array is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Invalid array length.</exception>
        public byte[] InitializationVector
        {
            get
            {
                return initializationVector;
            }

            set
            {
				ExceptionHelper.ThrowIfNull(value, "value");
                // Lengths come from the subclass, so each subclass fixes the IV and key sizes it
                // accepts.
                int length = GetInitializationVectorLength();
                if (value.Length != length)
                {
					// The same message is used for both IV and key length errors.
					throw new ArgumentOutOfRangeException("value", Strings.ErrorEncryptionKeyInvalid);
                }

                initializationVector = value;
            }
        }

        /// <summary>
        /// Gets or sets the secret key.
        /// </summary>
		/// <exception cref="ArgumentNullException">The specified array is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Invalid array length.</exception>
        public byte[] SecretKey
        {
            get
            {
                return secretKey;
            }

            set
            {
				ExceptionHelper.ThrowIfNull(value, "value");
                int length = GetKeyLength();
                if (value.Length != length)
                {
					throw new ArgumentOutOfRangeException("value", Strings.ErrorEncryptionKeyInvalid);
                }

                secretKey = value;
            }
        }
        #endregion

        /// <summary>
        /// Sets the initialization vector and the secret key from the specified binary data.
        /// </summary>
        /// <param name="data">An array containing the initialization vector followed by the secret key.</param>
        public void SetBinaryData(byte[] data)
        {
			// Layout is IV first, then key. Example: with a 16-byte IV and a 16-byte key, data
			// must be exactly 32 bytes. Bytes 0-15 become the IV and bytes 16-31 the key.
			ExceptionHelper.ThrowIfNullOrEmpty(data, "data");
            int length = GetKeyLength();
            int initLength = GetInitializationVectorLength();
            int totalLength = length + initLength;

            if (data.Length != totalLength)
            {
                throw new ArgumentOutOfRangeException("data", Strings.ErrorEncryptionKeyInvalid);
            }

            // Unlike the property setters, this assigns the fields directly; the total length
            // check above stands in for the separate checks.
            initializationVector = data.Part(0, initLength);
            secretKey = data.Part(initLength, length);
        }

        /// <summary>
        /// Gets the binary data of initialization vector and secret key.
        /// </summary>
        /// <returns>An array containing the secret key and initialization vector.</returns>
        public byte[] GetBinaryData()
        {
            // Returns the same order SetBinaryData reads, IV first and then key, so the output can
            // be passed back to it.
            return initializationVector.Combine(secretKey);
        }
    }
}
