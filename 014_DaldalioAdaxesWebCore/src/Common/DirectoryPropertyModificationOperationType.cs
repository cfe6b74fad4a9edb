/*
 * Kinds of change applied to a directory property's values: replace, append or delete.
 */
namespace Daldalio.Adaxes.Web.Core.Common
{
    public enum DirectoryPropertyModificationOperationType
    {
        Replace,
        Append,
        Delete
    }
}
