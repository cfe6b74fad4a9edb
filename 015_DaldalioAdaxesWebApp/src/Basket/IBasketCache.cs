/*
 * Stores and returns basket content keyed by the user principal it belongs to.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.Basket;

public interface IBasketCache
{
    BasketContent Get(IUserPrincipal principal);

    void Set(BasketContent value, IUserPrincipal principal);
}
