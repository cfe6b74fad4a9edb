/*
 * Base model for favorites operations; each concrete subclass supplies its OperationType.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Favorites {

	public abstract class FavoritesExtraOperationModel {

		[ Required ]
		public abstract FavoritesExtraOperation OperationType { get; }
		
	}
}
