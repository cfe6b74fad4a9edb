/*
 * Enumerates export data sources with explicit integer values, so stored or transmitted numbers
 * keep their meaning if members are reordered.
 */
namespace Daldalio.Adaxes.Web.App.Export.Dto
{
    public enum ExportDataType
    {
        Root = 0,
        DirectoryObject = 1,
        Search = 2,
        Report = 3,
        Basket = 4,
        ApprovalRequests = 5,
        MyList = 6,
        ScheduledReports = 7,
        Selection = 8
    }
}
