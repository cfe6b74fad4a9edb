/*
 * Bit flags for account and password statuses, one bit each from 0x1 to 0x100.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	[Flags]
	public enum AccountPasswordStatuses // ADM_ACCOUNTPASSWORDSTATUS_ENUM
	{
		None = 0x0,
		AccountDisabled = 0x1,
		AccountLocked = 0x2,
		AccountExpired = 0x4,
		AccountExpiresInDays = 0x8,
		PasswordExpired = 0x10,
		PasswordExpiresInDays = 0x20,
		PasswordMustBeChanged = 0x40,
		NeverExpires = 0x80,
		SelfServeCapable = 0x100,
		/// <summary>
		/// All nine defined bits combined, 0x1FF (511); a new flag is left out of All unless it is
		/// added here too.
		/// </summary>
		All = AccountDisabled | AccountLocked | AccountExpired | AccountExpiresInDays | PasswordExpired | PasswordExpiresInDays | PasswordMustBeChanged | NeverExpires | SelfServeCapable,
	}
}
