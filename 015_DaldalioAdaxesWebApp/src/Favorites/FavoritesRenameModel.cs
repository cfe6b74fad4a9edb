/*
 * Request model for renaming in favorites: OperationType is fixed to Rename, and both the new name
 * and the folder path are required for validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Favorites {

	public class FavoritesRenameModel : FavoritesExtraOperationModel {

		private readonly string newName;
		private readonly string folderPath;

		public FavoritesRenameModel ( string newName, string folderPath ) {
			this.newName = newName;
			this.folderPath = folderPath;

		}

		public override FavoritesExtraOperation OperationType => FavoritesExtraOperation.Rename;

		[ Required ]
		public string NewName => newName;

		[ Required ]
		public string FolderPath => folderPath;
	}
}
