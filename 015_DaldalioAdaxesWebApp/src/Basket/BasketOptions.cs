namespace Daldalio.Adaxes.Web.App.Basket {

	/// <summary>
	/// Holds the persistence mode only, with no items and no locking.
	/// </summary>
	public class BasketOptions {
		private bool persistItems;

		public BasketOptions(bool persistItems = false) {
			this.persistItems = persistItems;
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
			set { persistItems = value; }
		}
	}
}
