using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Grid row of a favorites folder: its key is the folder's path in the form
	/// <see cref="FavoritesUtils.ConvertContainerPathToString"/> writes.
	/// </summary>
	public class FavoriteContainerGridViewRowDataItem : GridViewRowDataItem
	{
		public FavoriteContainerGridViewRowDataItem(string name, IList<string> containerPath)
		{
			Init(FavoritesUtils.ConvertContainerPathToString(containerPath), "favoritefolder.small.png", name, null, null);
		}
	}
}
