/*
 * Loads and saves persisted basket items, and checks whether persisting can be enabled.
 */
namespace Daldalio.Adaxes.Web.App.Basket
{
    public interface IPersistBasket
    {
        BasketItem GetItems();
        void EnsureCanEnablePersisting();
        void SetItems(BasketItem basketItem);
    }
}
