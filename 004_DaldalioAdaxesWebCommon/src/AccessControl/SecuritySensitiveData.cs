/*
 * Holds a string that may still be encrypted. Decrypt replaces it with plain text through an
 * ICryptoManager once, and later calls do nothing.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	using System;

	public class SecuritySensitiveData
	{
		private string value;
		private bool encrypted;

		public SecuritySensitiveData(string value, bool encrypted)
		{
			this.value = value;
			this.encrypted = encrypted;
		}

		#region Object.Equals and GetHashCode implementation

		public override bool Equals(object obj)
		{
			SecuritySensitiveData other = obj as SecuritySensitiveData;

			if (other == null)
			{
				return false;
			}

			if (object.ReferenceEquals(this, other))
			{
				return true;
			}

			// Two instances are equal only when their text matches ordinally and their encrypted
			// flags agree, so an encrypted copy never equals its decrypted form.
			if (!StringComparer.Ordinal.Equals(this.value, other.value))
			{
				return false;
			}

			if (this.encrypted != other.encrypted)
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				const int multiplier = -2098490455;
				// The case-insensitive hash still agrees with the ordinal Equals, because equal
				// strings hash alike. A set encrypted flag changes the result by xor with 23.
				var v = this.value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.value);

				var result = multiplier ^ v ^ (this.encrypted ? 23 : 0);

				return result;
			}
		}

		#endregion

		public string Value
		{
			get { return this.value; }
		}

		public void Decrypt(ICryptoManager cryptoManager)
		{
			if (!this.encrypted)
			{
				return;
			}

			// Both fields change here, so the hash changes too. Decrypt before placing the object
			// in a hashed collection.
			this.value = cryptoManager.Decrypt(this.value);
			this.encrypted = false;
		}
	}
}
