/*
 * An immutable value object for an account's disabled flag, locked flag and optional expiration
 * date, all fixed by the constructor. Equals and GetHashCode compare by value, so two separately
 * built instances with the same three values count as equal and hash alike.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public sealed class DirectoryAccountStatus
	{
		private bool isDisabled;
		private bool isLocked;
		private DateTime? expirationDate;

		public DirectoryAccountStatus(bool isDisabled, bool isLocked, DateTime? expirationDate)
		{
			this.isDisabled = isDisabled;
			this.isLocked = isLocked;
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
			var other = obj as DirectoryAccountStatus;
			if (other == null)
			{
				return false;
			}

			// Nullable Equals treats two missing dates as equal and a missing date as unequal to
			// any set date.
			return this.isDisabled.Equals(other.isDisabled) && this.isLocked.Equals(other.isLocked) &&
				this.expirationDate.Equals(other.expirationDate);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = this.isDisabled.GetHashCode();
				hashCode = (hashCode * 397) ^ this.isLocked.GetHashCode();
				// Each step multiplies by 397 and XORs in the next field. A null date contributes
				// 0 here, because Nullable GetHashCode returns 0 when no value is set.
				hashCode = (hashCode * 397) ^ this.expirationDate.GetHashCode();
				return hashCode;
			}
		}

		public bool IsDisabled
		{
			get { return this.isDisabled; }
		}

		public bool IsLocked
		{
			get { return this.isLocked; }
		}

		public DateTime? ExpirationDate
		{
			get { return this.expirationDate; }
		}
	}
}
