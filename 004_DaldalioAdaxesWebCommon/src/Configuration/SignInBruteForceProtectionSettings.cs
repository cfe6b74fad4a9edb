/*
 * Bundles the sign-in brute force protection options. These are an overall switch and three
 * countermeasures (captcha, delayed response, security question), each with its own enable flag
 * and attempts count. It also holds a generic error message switch, an invalid login warning
 * limit, and nested captcha settings. All values are passed to a single constructor and read back
 * through get-only properties. The constructor rejects only a null CaptchaSettings; it stores
 * counts, question text and answer without range or null checks.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Sign in brute force protection settings.
	/// </summary>
	[Serializable]
	public class SignInBruteForceProtectionSettings
	{
		private readonly bool enabled;
		private readonly bool captchaEnabled;
		/// <summary>
		/// Attempts counts are plain ints with no range check; the default built by
		/// WebUIConfiguration sets every count to 0.
		/// </summary>
		private readonly int captchaAttemptsCount;
		private readonly bool delayResponseEnabled;
		private readonly int delayResponseAttemptsCount;
		private readonly bool securityQuestionEnabled;
		private readonly int securityQuestionAttemptsCount;
		private readonly string securityQuestionText;
		private readonly string securityQuestionAnswer;
		private readonly bool showGenericErrorMessageEnabled;
		private readonly int invalidLoginWarningLimit;
		/// <summary>
		/// Not declared readonly like the other fields, but only the constructor assigns it and the
		/// property has no setter.
		/// </summary>
		private CaptchaSettings captchaSettings;

		public SignInBruteForceProtectionSettings( bool enabled, bool captchaEnabled, int captchaAttemptsCount,
			bool delayResponseEnabled, int delayResponseAttemptsCount, bool securityQuestionEnabled,
			int securityQuestionAttemptsCount, string securityQuestionText, string securityQuestionAnswer,
			bool showGenericErrorMessageEnabled, int invalidLoginWarningLimit, CaptchaSettings captchaSettings )
		{
			// CaptchaSettings is the one required argument, which is why WebUIConfiguration's
			// fallback calls CaptchaSettings.CreateDefault() instead of passing null.
			if( captchaSettings == null )
			{
				throw new ArgumentNullException( "captchaSettings" );
			}

			this.enabled = enabled;
			this.captchaEnabled = captchaEnabled;
			this.captchaAttemptsCount = captchaAttemptsCount;
			this.delayResponseEnabled = delayResponseEnabled;
			this.delayResponseAttemptsCount = delayResponseAttemptsCount;
			this.securityQuestionEnabled = securityQuestionEnabled;
			this.securityQuestionAttemptsCount = securityQuestionAttemptsCount;
			this.securityQuestionText = securityQuestionText;
			this.securityQuestionAnswer = securityQuestionAnswer;
			this.showGenericErrorMessageEnabled = showGenericErrorMessageEnabled;
			this.invalidLoginWarningLimit = invalidLoginWarningLimit;
			this.captchaSettings = captchaSettings;
		}

		public bool Enabled
		{
			get { return this.enabled; }
		}

		public bool CaptchaEnabled
		{
			get { return this.captchaEnabled; }
		}

		public int CaptchaAttemptsCount
		{
			get { return this.captchaAttemptsCount; }
		}

		public bool DelayResponseEnabled
		{
			get { return this.delayResponseEnabled; }
		}

		public int DelayResponseAttemptsCount
		{
			get { return this.delayResponseAttemptsCount; }
		}

		public bool SecurityQuestionEnabled
		{
			get { return this.securityQuestionEnabled; }
		}

		public int SecurityQuestionAttemptsCount
		{
			get { return this.securityQuestionAttemptsCount; }
		}

		public string SecurityQuestionText
		{
			get { return this.securityQuestionText; }
		}

		public string SecurityQuestionAnswer
		{
			get { return this.securityQuestionAnswer; }
		}

		public bool ShowGenericErrorMessageEnabled
		{
			get { return this.showGenericErrorMessageEnabled; }
		}

		public int InvalidLoginWarningLimit
		{
			get { return this.invalidLoginWarningLimit; }
		}

		public CaptchaSettings CaptchaSettings
		{
			get { return this.captchaSettings; }
		}
	}
}
