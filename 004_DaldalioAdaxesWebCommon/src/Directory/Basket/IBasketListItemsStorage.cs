using System.Collections.Concurrent;

namespace Daldalio.Adaxes.Web.Common.Directory.Basket
{
    /// <summary>
    /// This interface provides access to the basket items storage
    /// </summary>
    public interface IBasketListItemsStorage
    {
        /// <summary>
        /// This method changes 'persist basket' flag.
        /// If newValue is false, we create a new BasketItem and write it to cache.
        /// If newValue is true, we remove BasketItem from cache and set persistBasket.
        /// </summary>
        /// <param name="sid">SID of the current user, in string format</param>
        /// <param name="newValue">A new value of 'persist basket' flag</param>
        /// <param name="persistBasket">A 'persistent basket' object</param>
        /// <param name="basketItem">BasketItem object, if persistBasket is false, it will contain cached basket, or it will 
        /// contain new basket otherwise</param>
        void SetPersistBasket(string sid, bool newValue, IPersistBasket persistBasket, out BasketItem basketItem);
        
        /// <summary>
        /// This method returns basket items by the supplied sid.
        /// If persistBasket is true, method will return items from the 'persistBasket'
        /// object. If persistBasket is false, method will return items from cache.
        /// </summary>
        /// <param name="sid">SID of the current user, in string format</param>
        /// <param name="persistBasket">A 'persistent basket' object</param>
        /// <returns>Basket items, according to 'persist basket' flag</returns>
        BasketItem GetItems(string sid, IPersistBasket persistBasket);

        /// <summary>
        /// This method adds supplied items to cache.
        /// </summary>
        /// <param name="sid">SID of the current user, in string format</param>
        /// <param name="item">Basket items to be added</param>
        void Add(string sid, BasketItem item);

        /// <summary>
        /// This method removes basket from cache (if any).
        /// </summary>
        /// <param name="sid">SID of the current user, in string format</param>
        /// <returns>'true' if basket is removed, 'false' if basket items are not cached</returns>
        bool Remove(string sid);

        /// <summary>
        /// This method renews basket expiration time, if it is stored in cache (see 'persist basket' flag). In another case, nothing will happen.
        /// </summary>
        /// <param name="sid">SID of the current user, in string format</param>
        /// <returns>'true'    if basket expiration is renewed, 
        /// 'false'            if it is not cached</returns>
        bool RenewBasket(string sid);
    }
}
