namespace Daldalio.Adaxes.Web.Favorites.Controls {
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls.GridView;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Initializes a new instance of FavoritesGridViewPresenter class.
	/// </summary>
	public class FavoritesGridViewPresenter : DirectoryGridViewBasePresenter {

		/// <summary>
		/// Initializes a new instance of FavoritesGridViewPresenter class.
		/// </summary>
		/// <param name="view">IIFavoritesGridView to initialize</param>
		public FavoritesGridViewPresenter(IFavoritesGridView view) : base(view) {
		}

		protected override LoadGridViewDataOperation CreateLoadDataOperation() {
			// The pending status is created with false and the loading text; the data operation
			// shows that text while favourites load.
			return new LoadFavoritesGridViewDataOperation(
				new PendingOperationStatus(false, Strings.Loading)
				); 
		}
    }
}
