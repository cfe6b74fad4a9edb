/*
 * Where a report overview item is shown: the main area or the sidebar.
 */
#nullable enable warnings

namespace Daldalio.Adaxes.Web.App.Reports;

public enum ReportOverviewItemLocation
{
	Main,
	Sidebar
}
