/*
 * Bit flags for extra report info to fetch. None is zero, so values combine with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	[Flags]
	public enum FetchReportInfoOptions
	{
		None = 0,
		ChartType = 1,
	}
}
