/*
 * Stores basket items per SID, with persistence handled through an IPersistBasket.
 */
namespace Daldalio.Adaxes.Web.App.Basket {
    public interface IBasketListItemsStorage {
        /// <summary>
        /// The out parameter returns the basket item that results from the change.
        /// </summary>
        void SetPersistBasket(string sid, bool newValue, IPersistBasket persistBasket, out BasketItem basketItem);

        BasketItem GetItems(string sid, IPersistBasket persistBasket);

        void Add(string sid, BasketItem item);

        bool Remove(string sid);

        bool RenewBasket(string sid);
    }
}
