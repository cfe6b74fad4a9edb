/*
 * Carries two integer arrays naming list items that were modified or deleted.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    public class ListItemsChanges
    {
        public int[] Modified { get; set; }
        public int[] Deleted { get; set; }
    }
}
