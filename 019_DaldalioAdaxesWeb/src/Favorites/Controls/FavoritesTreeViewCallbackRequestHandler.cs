/*
 * Plugs a favorites-specific data source into the shared tree-view callback handling, and exposes
 * a constant key for this handler.
 */
namespace Daldalio.Adaxes.Web.Favorites.Controls {
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;

	/// <summary>
	/// Initializes a new instance of the FavoritesTreeViewCallbackRequestHandler class.
	/// </summary>
	public class FavoritesTreeViewCallbackRequestHandler 
		: TreeViewCallbackRequestHandler {

		public const string Key = "FavoritesTreeViewHandler";

		#region Methods

		/// <summary>
		/// Every call builds a new data source bound to the given request context.
		/// </summary>
		protected override TreeViewDataSource CreateDataSource(IHttpContext context) {
			return new FavoritesTreeViewDataSource(context);
		}

		#endregion
	}
}
