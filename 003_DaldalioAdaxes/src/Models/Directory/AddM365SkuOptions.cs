/*
 * Flag options for adding an M365 SKU: None is 0, SkipUnitNumbers is 1.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
	[Flags]
	public enum AddM365SkuOptions
	{
		None = 0,
		SkipUnitNumbers = 1
	}
}
