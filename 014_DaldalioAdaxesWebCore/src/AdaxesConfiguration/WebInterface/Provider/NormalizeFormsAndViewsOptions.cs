/*
 * Bit flags for normalizing forms and views. The values 1 and 2 combine to 3 when both are set.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	[Flags]
	public enum NormalizeFormsAndViewsOptions
	{
		None = 0,
		SplitPropertiesBasedDirectoryType = 1,
		ExtendedGroups = 2,
	}
}
