namespace Daldalio.Adaxes.Web.Common.Directory.Basket
{
    /// <summary>
    /// Provides access to the methods which extend classes implementing this interface
    /// with persistent basket storage methods
    /// </summary>
    public interface IPersistBasket
    {
        /// <summary>
        /// Gets items from the persistent storage.
        /// </summary>
        /// <returns>Basket item from the persistent storage.</returns>
        BasketItem GetItems();

        /// <summary>
        /// Sets basket items to the persistent storage.
        /// </summary>
        /// <param name="basketItem">Basket items.</param>
        void SetItems(BasketItem basketItem);
    }
}
