/*
 * Keeps an in-memory basket for each user SID on top of a self-cleaning container, and adds each
 * entry with the cleanup interval passed to the constructor. A missing entry is filled from the
 * persistent store on first access, and the entry is dropped when that user signs out. Lookup and
 * add run together under SyncRoot.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Basket {

	public class BasketListItemsStorage : SelfCleaningContainer<BasketItem>, IBasketListItemsStorage {
		private readonly TimeSpan cleanupInterval;

		public BasketListItemsStorage(ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger, IAuthEvents authEvents) : base(timerFactory, cleanupInterval, logger) {
			if (authEvents == null) {
				throw new ArgumentNullException("authEvents");
			}

			this.cleanupInterval = cleanupInterval;
			authEvents.OnSignOut += OnSignOut;
		}

		/// <summary>
		/// Only a SID with no cached basket is changed: the stored basket is loaded, and newValue
		/// is used only when nothing could be read, in which case the new basket is also written
		/// back.
		/// </summary>
		public void SetPersistBasket(string sid, bool newValue, IPersistBasket persistBasket, out BasketItem basketItem) {
			ExceptionHelper.ThrowIfNullOrEmpty(sid, "sid");
			if (persistBasket == null) {
				throw new ArgumentNullException("persistBasket");
			}

			lock (SyncRoot) {
				if (!TryGetValue(sid, out basketItem)) {
					basketItem = persistBasket.GetItems();
					if (basketItem == null) {
						basketItem = new BasketItem(newValue);
						persistBasket.SetItems(basketItem);
					}

					this.Add(sid, basketItem);
				}
			}
		}

		public BasketItem GetItems(string sid, IPersistBasket persistBasket) {
			lock (SyncRoot) {
				if (persistBasket == null) {
					return new BasketItem(false);
				}

				BasketItem currentBasket;
				if (!TryGetValue(sid, out currentBasket)) {
					currentBasket = persistBasket.GetItems() ?? new BasketItem(false);

					this.Add(sid, currentBasket);
				}

				return currentBasket;
			}
		}

		public new void Add(string sid, BasketItem item) {
			base.Add(sid, item, cleanupInterval);
		}

		public bool RenewBasket(string sid) {
			lock (SyncRoot) {
				BasketItem basket;
				// True only when the base renewal succeeds and a cached basket holds at least one
				// item.
				if (Renew(sid) && TryGetValue(sid, out basket) && basket.Get().Length > 0) {
					return true;
				}
			}

			return false;
		}

		private void OnSignOut(object eventObject, AuthSignOutEventArgs args) {
			Remove(args.Sid.ToString());
		}
	}
}
