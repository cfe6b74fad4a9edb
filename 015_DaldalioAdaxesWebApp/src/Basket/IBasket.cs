/*
 * A basket of directory objects that can be counted, listed as GUIDs, added to, removed from or
 * cleared.
 */
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.App.Basket;

public interface IBasket
{
    int GetCount(bool ignoreCache);

    IReadOnlyList<Guid> GetObjectGuids();

    RemoveFromBasketResult Clear();

    AddToBasketResult Add(DirectoryObjectKey[] ids);

    RemoveFromBasketResult Remove(DirectoryObjectKey[] ids);
}
