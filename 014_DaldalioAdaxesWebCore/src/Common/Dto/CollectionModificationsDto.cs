/*
 * Describes changes to a collection as arrays of items to replace, add and remove.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class CollectionModificationsDto<T>
    {
        public T[] Replace { get; set; }

        public T[] Add { get; set; }

        public T[] Remove { get; set; }
    }
}
