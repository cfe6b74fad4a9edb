/*
 * Keeps a basket of object GUIDs for each user in a storage keyed by the current user's SID
 * string. Changes are written back through the authenticated user object when that object can act
 * as an IPersistBasket. Adding and removing items load the basket, change it in memory, and save
 * it only when its PersistItems flag is on. SetPersistBasket switches that flag and fails if the
 * user object is unavailable.
 */
using System;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory.Basket
{
	public class BasketUtils : IBasketUtils
	{
		private IAuthenticatedUserInfoProvider currentUserProvider;

		private IBasketListItemsStorage basketStorage;

		public BasketUtils(IAuthenticatedUserInfoProvider currentUserProvider, IBasketListItemsStorage basketStorage)
		{
			if (currentUserProvider == null)
			{
				throw new ArgumentNullException("currentUserProvider");
			}

			if (basketStorage == null)
			{
				throw new ArgumentNullException("basketStorage");
			}

			this.currentUserProvider = currentUserProvider;
			this.basketStorage = basketStorage;
		}

		public void AddItems(Guid[] items)
		{
			// Fetched without throwing, so the basket still changes in memory when the user object
			// can't be obtained or cast; a null items array throws at items.Length.
			IPersistBasket persistBasket = GetPersistBasket(throwException: false);

			BasketItem basket = GetItems(persistBasket);
			for (int i = 0; i < items.Length; i++)
			{
				basket.Add(items[i]);
			}

			if (persistBasket != null && basket.PersistItems)
			{
				persistBasket.SetItems(basket);
			}
		}

		public void RemoveItems(Guid[] items)
		{
			IPersistBasket persistBasket = GetPersistBasket(throwException: false);

			BasketItem basket = GetItems(persistBasket);
			for (int i = 0; i < items.Length; i++)
			{
				basket.Remove(items[i]);
			}

			if (persistBasket != null && basket.PersistItems)
			{
				persistBasket.SetItems(basket);
			}
		}

		public void SetPersistBasket(bool newValue)
		{
			BasketItem basket;

			// Passing true lets a failure to get or cast the user object propagate instead of
			// becoming null.
			IPersistBasket persistBasket = GetPersistBasket(throwException: true);
			basketStorage.SetPersistBasket(GetCurrentUserSid(), newValue, persistBasket, out basket);

			// The basket is saved only when its flag differs from the requested value.
			if (basket.PersistItems != newValue)
			{
				basket.PersistItems = newValue;
				persistBasket.SetItems(basket);
			}
		}

		public BasketItem GetItems()
		{
			IPersistBasket persistBasket = GetPersistBasket(throwException: false);
			return GetItems(persistBasket);
		}

		public bool RenewBasket()
		{
			return basketStorage.RenewBasket(GetCurrentUserSid());
		}

		private string GetCurrentUserSid()
		{
			return currentUserProvider.GetAuthUserInfo().ObjectSid.ToString();
		}

		private IPersistBasket GetPersistBasket(bool throwException)
		{
			try
			{
				// An InvalidCastException from this cast is handled like any other error, and the
				// bare throw keeps the original stack.
				return (IPersistBasket)currentUserProvider.GetAuthUser();
			}
			catch (Exception)
			{
				if (!throwException)
				{
					return null;
				}
				throw;
			}
		}

		private BasketItem GetItems(IPersistBasket persistBasket)
		{
			return basketStorage.GetItems(GetCurrentUserSid(), persistBasket);
		}
	}
}
