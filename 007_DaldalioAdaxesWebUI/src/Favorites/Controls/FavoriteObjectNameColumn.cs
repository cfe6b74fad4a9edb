/*
 * Name column for the favorites grid. Rows that represent favorites containers get a link that
 * opens that container inside favorites and a favorites-folder icon title. Every other row falls
 * back to the base column's behaviour.
 */
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Favorites;
using Daldalio.Adaxes.Web.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Utils;
using HyperLink = System.Web.UI.WebControls.HyperLink;

namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
    public class FavoriteObjectNameColumn : ObjectNameColumn
    {
        internal override DataCellControlsCreator CreateDataCellControlsCreator(GridViewRowDataItem dataItem)
        {
            // Only favorites-container rows are matched by type here. Rows of any other type reach
            // the base creator unchanged.
            FavoriteContainerGridViewRowDataItem favoritesDataItem = dataItem as FavoriteContainerGridViewRowDataItem;
            if (favoritesDataItem != null)
            {
                return new FavoritesDataCellControlsCreator(favoritesDataItem);
            }

            return base.CreateDataCellControlsCreator(dataItem);
        }

        private class FavoritesDataCellControlsCreator : DataCellControlsCreator
        {
            private FavoriteContainerGridViewRowDataItem dataItem;

            public FavoritesDataCellControlsCreator(FavoriteContainerGridViewRowDataItem dataItem)
                : base(dataItem)
            {
                this.dataItem = dataItem;
            }

            public override HyperLink CreateObjectNameLink()
            {
                HyperLink link = new HyperLink();
                // The row key is a string encoding of the container path. It is converted back to
                // the path to build the navigation URL.
                link.NavigateUrl = FavoritesUtils.CreateUrlForContainerPath(
                    FavoritesUtils.ConvertStringToContainerPath(this.dataItem.Key));
                // The name and tooltip are HTML-encoded before being assigned. The tooltip is set
                // only when the base creator provides one.
                link.Text = System.Web.HttpUtility.HtmlEncode(this.dataItem.Name);
                if (this.ToolTip != null)
                {
                    link.ToolTip = System.Web.HttpUtility.HtmlEncode(this.ToolTip);
                }
                return link;
            }

            protected override string GetIconTitle()
            {
                return Strings.FavoritesFolder;
            }
        }
    }
}
