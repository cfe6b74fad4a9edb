/*
 * Source of the data being exported, such as a search, report, basket or selection.
 */
namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    public enum ExportDataType
    {
        Root,
        DirectoryObject,
        Search,
        Report,
        Basket,
        ApprovalRequests,

        MyList,
        ScheduledReports,
        Selection
    }
}
