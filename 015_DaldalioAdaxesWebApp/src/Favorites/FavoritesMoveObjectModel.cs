/*
 * Request model for moving a single favorite object identified by Guid, with OperationType fixed
 * to MoveObject.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Favorites {

	public class FavoritesMoveObjectModel : FavoritesMoveModel {

		private readonly Guid id;

		/// <summary>
		/// DestinationPath defaults to null.
		/// </summary>
		public FavoritesMoveObjectModel ( Guid id, string destinationPath = null ) : base ( destinationPath ) {
			this.id = id;
		}

		public override FavoritesExtraOperation OperationType => FavoritesExtraOperation.MoveObject;

		[ Required ]
		public Guid Id => id;
	}
}
