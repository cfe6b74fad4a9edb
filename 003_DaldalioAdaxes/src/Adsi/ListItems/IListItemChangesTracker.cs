/*
 * Starts change tracking and returns the object that reports item changes.
 */
namespace Daldalio.Adaxes.Adsi.ListItems
{
    public interface IListItemChangesTracker
    {
        IListItemChanges    TrackChanges();
    }
}
