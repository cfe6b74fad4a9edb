/*
 * Option flags for fetching a user account; SkipLicenses is the only non-zero bit.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	[Flags]
	public enum GetUserAccountOptions
	{
		None = 0,
		SkipLicenses = 1
	}
}
