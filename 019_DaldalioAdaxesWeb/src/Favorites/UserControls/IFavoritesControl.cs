/*
 * Favorites view contract: the current container path as a list of strings, the current
 * container's name, and switches for action links and the create-new panel.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Favorites.UserControls
{
	#region IFavoritesControl

	public interface IFavoritesControl : IView
	{
		IList<string> CurrentContainerPath { get; }

		string CurrentContainerName { get; set; }
		bool DisplayActionLinks { get; set; }
		bool DisplayCreateNewPanel { get; set; }
	}

	#endregion
}
