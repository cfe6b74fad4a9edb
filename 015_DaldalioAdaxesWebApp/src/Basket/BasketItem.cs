using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Basket {

	/// <summary>
	/// Set of object GUIDs in one user's basket. Duplicates are ignored.
	/// </summary>
	public class BasketItem {
		private bool persistItems;
		private readonly HashSet<Guid> items;

		public BasketItem(bool persistItems = false) {
			this.persistItems = persistItems;
			this.items = new HashSet<Guid>();
		}

		/// <summary>
		/// <para>
		/// Determines whether the Adaxes Pages should save changes according persisting mode of the user.
		/// </para>
		/// <para>
		/// Indicates enabled mode of persisting if the new value is true, and enabled mode of non-persisting instead.
		/// </para>
		/// </summary>
		public bool PersistItems {
			get { return persistItems; }
			set {
				// Writes lock on the instance itself. Get does not take the lock.
				lock (this) {
					persistItems = value;
				}
			}
		}

		public void Add(Guid item) {
			lock (this) {
				items.Add(item);
			}
		}

		public void Remove(Guid item) {
			lock (this) {
				items.Remove(item);
			}
		}

		/// <summary>
		/// Returns a snapshot array, so later changes to the basket do not affect it.
		/// </summary>
		public Guid[] Get() {
			lock (this) {
				var result = new Guid[items.Count];
				items.CopyTo(result);
				return result;
			}
		}
	}
}
