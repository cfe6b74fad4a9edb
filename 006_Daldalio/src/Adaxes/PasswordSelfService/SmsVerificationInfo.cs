using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// A wrapper class to hold information used for enrolling via SMS verification.
	/// </summary>
	internal class SmsVerificationInfo
	{
		public SmsVerificationInfo(String message, Boolean noMobileNumberBypassed)
		{
			this.message = message;
			this.noMobileNumberBypassed = noMobileNumberBypassed;
		}

		/// <summary>
		/// Two instances are equal when their message texts match exactly (case-sensitive) and
		/// their bypass flags match.
		/// </summary>
		public override Boolean Equals(Object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals(obj, this))
			{
				return true;
			}

			SmsVerificationInfo otherSmsInfo = obj as SmsVerificationInfo;
			if (otherSmsInfo == null)
			{
				return false;
			}

			return String.Equals(message, otherSmsInfo.message, StringComparison.Ordinal)
				&& noMobileNumberBypassed == otherSmsInfo.noMobileNumberBypassed;
		}

		public override Int32 GetHashCode()
		{
			Int32 result = -1249648585;

			// This follows the ordinal comparison in Equals, so equal instances always hash
			// equally.
			result ^= StringComparer.Ordinal.GetHashCode(this.message);
			result ^= this.noMobileNumberBypassed.GetHashCode();

			return result;
		}

		public String Message
		{
			get { return this.message; }
		}

		public Boolean NoMobileNumberBypassed
		{
			get { return this.noMobileNumberBypassed; }
		}

		/// <summary>
		/// A new SmsSender is created on each call, so a changed mobile property name in the SMS
		/// settings is picked up at once. An empty name falls back to "mobile".
		/// </summary>
		public static String GetMobilePropertyName()
		{
			var config = new SmsSender();
			// Use the mobile number property name configured for sending SMS
			var propName = config.MobileNumberPropertyName;
			if (String.IsNullOrEmpty(propName))
				// Otherwise fall back to the default property
				propName = "mobile";

			return propName;
		}

		/// <summary>
		/// The message text to send.
		/// </summary>
		private readonly String message;

		/// <summary>
		/// Indicates whether the absence of a mobile number was bypassed.
		/// </summary>
		private readonly Boolean noMobileNumberBypassed;
	}
}
