/*
 * Carries one flag that says whether the forgot-password link is enabled; the constructor sets it
 * and it never changes.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Password self-service settings.
	/// </summary>
	[Serializable]
	public class PasswordSelfServiceSettings
	{
		private readonly bool forgotPasswordLinkEnabled;

		public PasswordSelfServiceSettings( bool forgotPasswordLinkEnabled )
		{
			this.forgotPasswordLinkEnabled = forgotPasswordLinkEnabled;
		}

		public bool ForgotPasswordLinkEnabled
		{
			get { return this.forgotPasswordLinkEnabled; }
		}
	}
}
