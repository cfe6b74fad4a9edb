/*
 * Defines flag options for Azure AD authentication, resetting cache or renewing the token, and for
 * API creation.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	[Flags]
	internal enum AzureADAuthOptions
	{
		None = 0,
		ResetCache = 1,
		RenewToken = 2
	}

	[Flags]
	internal enum CreateM365ApiOptions
	{
		None = 0,
		ResetAuthTokenCache = 1
	}
}
