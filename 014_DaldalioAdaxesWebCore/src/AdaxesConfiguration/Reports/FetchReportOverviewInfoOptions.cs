/*
 * Bit flags for extra overview info to fetch. None is zero, and ItemCounts adds item counts.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	[Flags]
	public enum FetchReportOverviewInfoOptions
	{
		None = 0,
		ItemCounts = 1,
	}
}
