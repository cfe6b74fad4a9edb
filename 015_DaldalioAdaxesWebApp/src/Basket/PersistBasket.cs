/*
 * Reads and writes a user's basket as two properties of that user's own directory object: a
 * persist flag and a comma-separated GUID list. The user's property object is fetched and read
 * once per instance, then reused by later reads and writes. Reading tolerates denied access by
 * returning null, while writing and the enabling check let the denial propagate.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Directory.Basket;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Basket {

	[ServiceRegistration(typeof(IPersistBasket))]
	public class PersistBasket : IPersistBasket {
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		private readonly IDirectoryObjectProvider directoryObjectProvider;
		private IUserOwnProperties authUserOwnProps;

		internal const string AttributeBasketItems = "basketItems";
		internal const string AttributePersistItems = "persistItems";

		public PersistBasket(IAuthenticatedUserInfoProvider authUserInfoProvider, IDirectoryObjectProvider directoryObjectProvider) {
			if (authUserInfoProvider == null) {
				throw new ArgumentNullException("authUserInfoProvider");
			}
			if (directoryObjectProvider == null) {
				throw new ArgumentNullException("directoryObjectProvider");
			}

			this.authUserInfoProvider = authUserInfoProvider;
			this.directoryObjectProvider = directoryObjectProvider;
		}

		public BasketItem GetItems() {
			var authUser = GetAuthUserOwnProperties(true);
			if (authUser == null) {
				return null;
			}

			// A missing flag counts as persisting with an empty basket, while an explicit false
			// gives an empty non-persisting basket without reading the list.
			var persistItems = authUser.GetBoolProperty(AttributePersistItems);
			if (!persistItems.HasValue) {
				return new BasketItem(true);
			}
			if (!persistItems.Value) {
				return new BasketItem(false);
			}

			var basket = new BasketItem(true);

			var basketItems = authUser.GetStringProperty(AttributeBasketItems);
			if (string.IsNullOrEmpty(basketItems)) {
				return basket;
			}

			string[] guidStrings = basketItems.Split(',');
			var guids = new List<Guid>();
			// Entries that do not parse as a GUID are skipped silently.
			foreach (string guidString in guidStrings) {
				Guid objectGuid;
				if (Guid.TryParse(guidString, out objectGuid)) {
					guids.Add(objectGuid);
				}
			}

			int guidCount = guids.Count;
			// Large lists are checked against the directory. For example, if 150 GUIDs are stored
			// and 20 no longer match an object, 130 remain, and that shorter list replaces the
			// stored one.
			if (guids.Count > 100) {
				guids = FilterNonExistentObjectGuids(guids);
				if (guidCount != guids.Count) {
					guidStrings = Array.ConvertAll(guids.ToArray(), x => x.ToString());
					authUser.SetProperty(AttributeBasketItems, string.Join(",", guidStrings));
					authUser.WriteProperties();
				}
			}

			foreach (var guid in guids) {
				basket.Add(guid);
			}
			return basket;
		}

		public void EnsureCanEnablePersisting() {
			GetAuthUserOwnProperties(false);
		}

		public void SetItems(BasketItem basketItem) {
			if (basketItem == null) {
				throw new ArgumentNullException("basketItem");
			}

			var authUser = GetAuthUserOwnProperties(false);
			// The flag is always written but the list only when persisting, so switching
			// persisting off leaves the last stored list in place.
			authUser.SetProperty(AttributePersistItems, basketItem.PersistItems);

			if (basketItem.PersistItems) {
				var objects = Array.ConvertAll(basketItem.Get(), x => x.ToString());
				authUser.SetProperty(AttributeBasketItems, string.Join(",", objects));
			}

			authUser.WriteProperties();
		}

		private IUserOwnProperties GetAuthUserOwnProperties(bool suppressException) {
			// After a suppressed denial the field stays null, so the next call reads again and
			// either returns null again or throws.
			if (authUserOwnProps == null) {
				try {
					var authUser = authUserInfoProvider.GetAuthUser();
					authUserOwnProps = authUser.As<IUserOwnProperties>();
					authUserOwnProps.ReadProperties();
				} catch (UnauthorizedAccessException) {
					if (!suppressException) {
						throw;
					}
				}
			}

			return authUserOwnProps;
		}

		/// <summary>
		/// Searches every managed domain for the given GUIDs, requesting only objectGuid in pages
		/// of 500, and returns the GUIDs of the objects found in result order.
		/// </summary>
		private List<Guid> FilterNonExistentObjectGuids(List<Guid> objectGuids) {
			var rootContainer = directoryObjectProvider.GetWellKnownObjectFast(Models.WellKnownDirectoryObject.ManagedDomains);
			var crossDomainSearcher = rootContainer.As<ICrossDomainSearch>();
			IDirectorySearcher searcher = crossDomainSearcher.FindInAllDomains();
			searcher.Criteria = Adaxes.Directory.Criteria.Criteria.Create(objectGuids, "*");
			searcher.PageSize = 500;
			var results = searcher.ExecuteAsSearchResults(["objectGuid"]);

			var filteredGuids = new List<Guid>(results.Length);
			foreach (var result in results) {
				Guid? objectGuid = result.GetObjectGuid();
				if (objectGuid != null) {
					filteredGuids.Add(objectGuid.Value);
				}
			}

			return filteredGuids;
		}
	}
}
