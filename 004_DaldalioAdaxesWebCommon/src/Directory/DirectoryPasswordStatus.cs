/*
 * An immutable record of when a password was last changed, its expiration status and its optional
 * expiration date, all set once by the constructor. Value-based Equals and GetHashCode let two
 * instances with matching fields compare as equal, with two missing dates counting as equal.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public sealed class DirectoryPasswordStatus
	{
		private DateTime? whenChanged;
		private DirectoryPasswordExpirationStatus expirationStatus;
		private DateTime? expirationDate;

		public DirectoryPasswordStatus(DateTime? whenChanged, DirectoryPasswordExpirationStatus expirationStatus, DateTime? expirationDate)
		{
			this.whenChanged = whenChanged;
			this.expirationStatus = expirationStatus;
			this.expirationDate = expirationDate;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			var other = obj as DirectoryPasswordStatus;
			if (other == null)
			{
				return false;
			}

			// Nullable Equals makes two null timestamps equal and a null timestamp unequal to any
			// set one. The status is compared directly with ==.
			return this.whenChanged.Equals(other.whenChanged) && this.expirationStatus == other.expirationStatus &&
				this.expirationDate.Equals(other.expirationDate);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = this.whenChanged.GetHashCode();
				// The status is cast to its underlying integer and XORed in. A null whenChanged or
				// expirationDate contributes 0 to the hash.
				hashCode = (hashCode * 397) ^ (int)this.expirationStatus;
				hashCode = (hashCode * 397) ^ this.expirationDate.GetHashCode();
				return hashCode;
			}
		}

		public DateTime? WhenChanged
		{
			get { return this.whenChanged; }
		}

		public DirectoryPasswordExpirationStatus ExpirationStatus
		{
			get { return this.expirationStatus; }
		}

		public DateTime? ExpirationDate
		{
			get { return this.expirationDate; }
		}
	}
}
