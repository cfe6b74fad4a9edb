/*
 * Ties the basket to the signed-in user: each call keys the shared storage by the user's SID
 * string and passes the persistent store along, so a first access can load the saved basket. Item
 * changes go to the in-memory basket first and are written back only while that basket is in
 * persisting mode.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Basket {

	[ServiceRegistration(typeof(IBasketUtils))]
	public class BasketUtils : IBasketUtils {
		private readonly IAuthenticatedUserInfoProvider currentUserProvider;
		private readonly IBasketListItemsStorage basketStorage;
		private readonly IPersistBasket persistBasket;

		public BasketUtils(IAuthenticatedUserInfoProvider currentUserProvider, IBasketListItemsStorage basketStorage, IPersistBasket persistBasket) {
			if (currentUserProvider == null) {
				throw new ArgumentNullException("currentUserProvider");
			}
			if (basketStorage == null) {
				throw new ArgumentNullException("basketStorage");
			}
			if (persistBasket == null) {
				throw new ArgumentNullException("persistBasket");
			}

			this.currentUserProvider = currentUserProvider;
			this.basketStorage = basketStorage;
			this.persistBasket = persistBasket;
		}

		public void AddItems(Guid[] items) {
			if (items == null) {
				throw new ArgumentNullException("items");
			}

			var currentBasket = GetItems();
			for (int i = 0; i < items.Length; i++) {
				currentBasket.Add(items[i]);
			}

			if (persistBasket != null && currentBasket.PersistItems) {
				persistBasket.SetItems(currentBasket);
			}
		}

		public void RemoveItems(Guid[] items) {
			if (items == null) {
				throw new ArgumentNullException("items");
			}

			var currentBasket = GetItems();
			for (int i = 0; i < items.Length; i++) {
				currentBasket.Remove(items[i]);
			}

			if (persistBasket != null && currentBasket.PersistItems) {
				persistBasket.SetItems(currentBasket);
			}
		}

		public void SetPersistBasket(bool newValue) {
			BasketItem currentBasket;
			this.basketStorage.SetPersistBasket(GetCurrentUserSid(), newValue, persistBasket, out currentBasket);

			// Nothing is written when the flag already matches. For example, turning persisting on
			// for a basket whose PersistItems is false first checks that the user's own properties
			// can be read, so a denial throws before the flag changes; the flag and the item list
			// are then stored.
			if (currentBasket.PersistItems != newValue) {
				if (newValue) {
					persistBasket.EnsureCanEnablePersisting();
				}

				currentBasket.PersistItems = newValue;
				persistBasket.SetItems(currentBasket);
			}
		}

		public BasketItem GetItems() {
			return basketStorage.GetItems(GetCurrentUserSid(), persistBasket);
		}

		public bool RenewBasket() {
			return basketStorage.RenewBasket(GetCurrentUserSid());
		}

		/// <summary>
		/// Key used for every storage call: the string form of the authenticated user's object SID.
		/// </summary>
		private string GetCurrentUserSid() {
			return currentUserProvider.GetAuthUserInfo().ObjectSid.ToString();
		}
	}
}
