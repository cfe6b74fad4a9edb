/*
 * Abstract base for favorites move requests; its destination path is not marked required and may
 * be null.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Favorites {

	public abstract class FavoritesMoveModel : FavoritesExtraOperationModel {

		private readonly string destinationPath;
		
		protected FavoritesMoveModel ( string destinationPath ) {
			this.destinationPath = destinationPath;
		}
		
		public string DestinationPath => destinationPath;
	}
}
