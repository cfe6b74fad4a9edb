/*
 * Delete operation for the favorites grid that removes rows from the favorites container the grid
 * currently targets.
 */
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Favorites.Controls;

namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
    public class DeleteFavoriteObjectOperation : DeleteObjectGridViewOperation
    {
        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
        {
            // The cast throws InvalidCastException if this operation is attached to a grid other
            // than FavoritesGridView.
            return new DeleteFavoriteObjectOperationExecutor(((FavoritesGridView)this.ParentGridView).TargetFavoriteContainerPath);
        }
    }
}
