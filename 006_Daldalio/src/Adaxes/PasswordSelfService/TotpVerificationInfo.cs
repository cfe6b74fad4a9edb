using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// A wrapper class to hold information used for enrolling via TOTP verification.
	/// </summary>
	internal class TotpVerificationInfo
	{
		public TotpVerificationInfo(ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication)
		{
			this.totpApplication = totpApplication;
		}

		/// <summary>
		/// Equality depends only on the TOTP application value.
		/// </summary>
		public override Boolean Equals(Object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals(this, obj))
			{
				return true;
			}

			TotpVerificationInfo otherTotpInfo = obj as TotpVerificationInfo;
			if (otherTotpInfo == null)
			{
				return false;
			}

			return this.totpApplication == otherTotpInfo.totpApplication;
		}

		public override Int32 GetHashCode()
		{
			// The hash is the enum's integer value, which matches Equals.
			return (Int32)this.totpApplication;
		}

		public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
		{
			get { return this.totpApplication; }
		}

		/// <summary>
		/// The TOTP application via which enrollment must take place.
		/// </summary>
		private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;
	}
}
