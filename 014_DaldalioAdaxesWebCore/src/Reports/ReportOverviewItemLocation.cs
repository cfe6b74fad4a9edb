/*
 * Where a report overview item appears: Main (0) or Sidebar.
 */
namespace Daldalio.Adaxes.Web.Core.Reports
{
	public enum ReportOverviewItemLocation
	{
		Main,
		Sidebar
	}
}
