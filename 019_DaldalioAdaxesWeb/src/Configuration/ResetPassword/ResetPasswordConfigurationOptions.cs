/*
 * Bit flags for reset-password options, one bit each from 1 << 0 to 1 << 11.
 */
using System;

namespace Daldalio.Adaxes.Web.Configuration.ResetPassword
{
	#region ResetPasswordConfigurationOptions

	[Flags]
	public enum ResetPasswordConfigurationOptions
	{
		None	= 0,
		/// <summary>
		/// Default combines bits 1, 2, 3, 4 and 7, so it equals 2 + 4 + 8 + 16 + 128 = 158;
		/// DefaultTemplateReadonly is not part of it.
		/// </summary>
		Default = Generate | Spellout | ViewPasswordPolicy |
			MustChangePasswordAtNextLogon | OptionsVisible,

		DefaultTemplateReadonly = 1 << 0,
		Generate				= 1 << 1,
		Spellout				= 1 << 2,
		ViewPasswordPolicy		= 1 << 3,
		MustChangePasswordAtNextLogon = 1<<4,

		CannotChangePassword	= 1	<< 5,
		PasswordNeverExpires	= 1 << 6,
		OptionsVisible			= 1 << 7,
		OptionsReadonly			= 1 << 8,
		DefaultOptionsForSingleUser = 1 << 9,
		UnlockAccount				= 1 << 10,
		SendSMSVerification			= 1 << 11
	}

	#endregion
}
