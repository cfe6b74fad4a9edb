/*
 * Data provider parameters selecting favorites items by folder path;
 * FavoritesListViewDataProviderFactory acts only on this type.
 */
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.Favorites {

	public class FavoritesListViewDataProviderParams : ListViewDataProviderParams {

		public const string TypeName = "Favorites";

		private string folderPath;

		public string FolderPath {
			get => folderPath;
			set => folderPath = value;
		}
	}
}
