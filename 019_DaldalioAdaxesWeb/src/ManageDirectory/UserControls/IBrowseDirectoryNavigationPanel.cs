/*
 * View for a navigation panel: the presenter toggles its rollup-button and path panels and binds
 * the path items to show.
 */
using Daldalio.Adaxes.Web.Common;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IBrowseDirectoryNavigationPanel : IView
	{
        bool BrowseRollupButtonPanelVisible { get; set; }
        bool PathPanelVisible { get; set; }

        void DataBindPathItems(ICollection<Daldalio.Adaxes.Web.ManageDirectory.UserControls.PathItem> items);
    }
}
