/*
 * Caches one BasketItem per user sid in a SelfCleaningContainer, loading it from an IPersistBasket
 * the first time a sid is seen and dropping it when that user signs out. Lookups and inserts run
 * under the base SyncRoot, so two requests for the same sid cannot both load and add a basket.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Basket
{
    using System;
    using AccessControl;
    using Utils;
    using Daldalio.Adaxes.Web.Core.Utils;
    using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

    public class BasketListItemsStorage : SelfCleaningContainer<BasketItem>, IBasketListItemsStorage
    {
        private TimeSpan cleanupInterval;

        public BasketListItemsStorage(Adaxes.Utils.ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger, IAuthEvents authEvents)
            : base(timerFactory, cleanupInterval, logger)
        {
            this.cleanupInterval = cleanupInterval;
            authEvents.OnSignOut += this.OnSignOut;
        }

        public void SetPersistBasket(string sid, bool newValue, IPersistBasket persistBasket, out BasketItem basketItem)
        {
            lock (this.SyncRoot)
            {
                // If a basket is already cached for the sid, it comes back through basketItem
                // unchanged and nothing is loaded or saved.
                if (!this.TryGetValue(sid, out basketItem))
                {
                    // try to restore if exists
                    basketItem = persistBasket.GetItems();
                    // Nothing persisted either: a new basket takes newValue as its flag and is
                    // saved before being cached.
                    if (basketItem == null)
                    {
                        basketItem = new BasketItem(newValue);
                        persistBasket.SetItems(basketItem);
                    }

                    this.Add(sid, basketItem);
                }
            }
        }

        // If basket is not persistable use another plain basket.
        public BasketItem GetItems(string sid, IPersistBasket persistBasket)
        {
            BasketItem basketItem;

            lock (this.SyncRoot)
            {
                // is not persistable return plain
                if (persistBasket == null)
                {
                    // This basket is not cached, so each such call gets a new, empty one.
                    return new BasketItem(false);
                }

                if (!TryGetValue(sid, out basketItem))
                {
                    basketItem = persistBasket.GetItems() ?? new BasketItem(false);
                    this.Add(sid, basketItem);
                }
            }

            return basketItem;
        }

        public void Add(string sid, BasketItem item)
        {
            this.Add(sid, item, this.cleanupInterval);
        }

        public bool RenewBasket(string sid)
        {
            lock (this.SyncRoot)
            {
                BasketItem items;

                // if basket exists, then renew timeout and return true
                if (this.Renew(sid))
                {
                    if (this.TryGetValue(sid, out items))
                    {
                        // An existing but empty basket still has its timeout renewed yet yields
                        // false, so true means the basket exists and holds items.
                        if (items.Get().Length > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private void OnSignOut(object eventObject, AuthSignOutEventArgs args)
        {
            // Keys are the sid's string form, so callers must key baskets the same way for
            // sign-out to find them.
            this.Remove(args.Sid.ToString());
        }
    }
}
