/*
 * Ping marks the point from which GetModifiedItems and GetDeletedItems count changes.
 */
namespace Daldalio.Adaxes.Adsi.ListItems
{
    public interface IListItemChanges2 : IListItemChanges
    {
        void Ping();
    }
}
