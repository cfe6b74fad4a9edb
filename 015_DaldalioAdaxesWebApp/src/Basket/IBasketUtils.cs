/*
 * Adds and removes the basket's GUID items, sets its persist option and renews it.
 */
using System;

namespace Daldalio.Adaxes.Web.App.Basket
{
    public interface IBasketUtils
    {
        void AddItems(Guid[] items);
        void RemoveItems(Guid[] items);
        void SetPersistBasket(bool newValue);

        bool RenewBasket();

        BasketItem GetItems();
    }
}
