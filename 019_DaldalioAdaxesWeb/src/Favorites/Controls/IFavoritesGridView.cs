/*
 * Directory grid for favorites, exposing the target favorite container path as a list of strings.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	public interface IFavoritesGridView : IDirectoryGridViewBase
	{
		IList<string> TargetFavoriteContainerPath { get; }
	}
}
