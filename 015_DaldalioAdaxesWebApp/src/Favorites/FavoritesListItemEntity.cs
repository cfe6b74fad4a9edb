/*
 * List item entity adding a favorites folder path to the icon and display name kept by the base
 * class.
 */
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.App.Favorites {

	public class FavoritesListItemEntity : CustomListItemEntity {

		private readonly string folderPath;
		
		public FavoritesListItemEntity ( int icon, string displayName, string folderPath ) : base ( icon, displayName ) {
			this.folderPath = folderPath;
		}
		
		public string FolderPath => folderPath;
	}
}
