/*
 * Returns the pinned reports as an array of PinnedReport.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmPinnedReportsOpsWrapper
    {
        PinnedReport[] GetPinnedReports();
    }
}
