/*
 * Bit flags selecting special filter contexts; setting both gives 1 | 2 = 3.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	[Flags]
	public enum CreateBuildLdapFilterContextOptions {
		None = 0,
		CreateForAdaxesConfigurationObjects = 1,
		CreateForDeletedObjects = 1 << 1,
	}
}
