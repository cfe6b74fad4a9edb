using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Basket
{
    /// <summary>
    /// Provides access to the methods which extend classes implementing this interface
    /// with basket manipulation methods
    /// </summary>
    public interface IBasketUtils
    {
        /// <summary>
        /// This method adds directory objects to the current basket.
        /// Adding the same objects does not duplicate them in a basket.
        /// </summary>
        /// <param name="items">GUIDs of directory objects to be added to a basket.</param>
        void AddItems(Guid[] items);

        /// <summary>
        /// This method removes directory objects from the current basket.
        /// </summary>
        /// <param name="items">GUIDs of directory objects to be removed from a basket.</param>
        void RemoveItems(Guid[] items);

        /// <summary>
        /// This method changes 'persist basket' flag.
        /// If newValue is false, we create a new BasketItem and write it to cache.
        /// If newValue is true, we remove BasketItem from cache and set persistBasket.
        /// </summary>
        /// <param name="newValue">A new value of 'persist basket' flag</param>
        void SetPersistBasket(bool newValue);

        /// <summary>
        /// This method renews basket expiration time, if it is stored in cache (see 'persist basket' flag). In another case, nothing will happen.
        /// </summary>
        /// <returns> 
        /// 'true'      if basket expiration is renewed, 
        /// 'false'     if it is not cached
        /// </returns>
        bool RenewBasket();

        /// <summary>
        /// This method returns items in the current basket.
        /// </summary>
        /// <returns>
        /// BasketItem object, which contains GUIDs of directory objects in the current basket and a flag of whether this basket should be persist or not.
        /// </returns>
        BasketItem GetItems();
    }
}
