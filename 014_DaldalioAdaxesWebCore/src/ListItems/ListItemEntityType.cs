/*
 * Kinds of entity a list item can hold; DirectoryObject is 0 and the default.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
    public enum ListItemEntityType
    {
        DirectoryObject,
        ApprovalRequest,
        LogRecord,
        Custom
    }
}
