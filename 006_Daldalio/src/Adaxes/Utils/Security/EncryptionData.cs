using System;

namespace Daldalio.Adaxes.Utils.Security
{
	/// <summary>
	/// Encryption key and initialization vector.
	/// </summary>
	public abstract class EncryptionData
	{
		#region Constructors/Destructors

		/// <summary>
		/// Creates an empty instance of <see cref="EncryptionData"/>.
		/// </summary>
		protected EncryptionData()
		{ }

		#endregion

		#region MemberVariables

		/// <summary>
		/// Initialization vector.
		/// </summary>
		private byte[] initializationVector;

		/// <summary>
		/// Secret key.
		/// </summary>
		private byte[] secretKey;

		#endregion

		#region Methods

		/// <summary>
		/// Gets the initialization vector length.
		/// </summary>
		/// <returns>The initialization vector length in bytes.</returns>
		public abstract int GetInitializationVectorLength();

		/// <summary>
		/// Gets the secret key length.
		/// </summary>
		/// <returns>The secret key length in bytes.</returns>
		public abstract int GetKeyLength();

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating the initialization vector of this instance.
		/// </summary>
		/// <value>The initialization vector.</value>
		public byte[] InitializationVector
		{
			get { return initializationVector; }
			set
			{
				ExceptionHelper.ThrowIfNull(value, nameof(value));
				int initializationVectorLength = GetInitializationVectorLength();
				// The length must exactly match what the subclass reports; a shorter or longer
				// array is rejected rather than padded or trimmed.
				if (value.Length != initializationVectorLength)
				{
					throw new ArgumentOutOfRangeException(nameof(value), Adaxes.Resources.Strings.ErrorEncryptionKeyInvalid);
				}
				initializationVector = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the secret key of this instance.
		/// </summary>
		/// <value>The secret key.</value>
		public byte[] SecretKey
		{
			get { return secretKey; }
			set
			{
				ExceptionHelper.ThrowIfNull(value, nameof(value));
				int keyLength = GetKeyLength();
				if (value.Length != keyLength)
				{
					throw new ArgumentOutOfRangeException(nameof(value), Adaxes.Resources.Strings.ErrorEncryptionKeyInvalid);
				}
				secretKey = value;
			}
		}

		/// <summary>
		/// Sets the binary data of this instance.
		/// </summary>
		/// <param name="data">Binary data.</param>
		public void SetBinaryData(byte[] data)
		{
			// The buffer holds the initialization vector first, then the key; for a 16-byte vector
			// and a 32-byte key it must be exactly 48 bytes.
			ExceptionHelper.ThrowIfNullOrEmpty(data, nameof(data));
			int keyLength = GetKeyLength();
			int initializationVectorLength = GetInitializationVectorLength();
			int totalLength = keyLength + initializationVectorLength;
			if (data.Length != totalLength)
			{
				throw new ArgumentOutOfRangeException(nameof(data), Adaxes.Resources.Strings.ErrorEncryptionKeyInvalid);
			}
			// Assigns the fields directly, skipping the property setters, because the total length
			// has already been checked.
			initializationVector = data.Part(0, initializationVectorLength);
			secretKey = data.Part(initializationVectorLength, keyLength);
		}

		/// <summary>
		/// Gets a value which represents the binary data of this instance.
		/// </summary>
		/// <value>The binary data.</value>
		public byte[] GetBinaryData()
		{
			// Uses the same order as SetBinaryData, vector then key, so the result can be passed
			// back to it.
			return initializationVector.Combine(secretKey);
		}

		#endregion
	}
}
