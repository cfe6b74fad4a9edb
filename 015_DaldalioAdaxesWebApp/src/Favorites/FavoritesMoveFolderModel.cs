/*
 * Request model for moving a favorites folder: OperationType is fixed to MoveFolder and FolderPath
 * is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Favorites {
	public class FavoritesMoveFolderModel : FavoritesMoveModel {

		private readonly string folderPath;

		/// <summary>
		/// DestinationPath defaults to null when omitted.
		/// </summary>
		public FavoritesMoveFolderModel ( string folderPath, string destinationPath = null ) : base ( destinationPath ) {
			this.folderPath = folderPath;
		}

		public override FavoritesExtraOperation OperationType => FavoritesExtraOperation.MoveFolder;

		[ Required ]
		public string FolderPath => folderPath;
	}
}
