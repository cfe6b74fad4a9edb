/*
 * Grid of the user's favorite objects, built on the shared directory grid base. It plugs in a
 * favorites-specific presenter, name column and delete operation, and adds a Move operation at the
 * head of the selected-row operations. As an ISearchDirectoryInfo it reports a subtree search
 * across all domains with no base path. TargetFavoriteContainerPath is the list the delete
 * operation reads to learn which favorites container the grid shows.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Resources;
using Daldalio.Adaxes.Web.Favorites.Controls;

namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
    public class FavoritesGridView : DirectoryGridViewBase, IFavoritesGridView, Web.Common.Controls.GridView.ISearchDirectoryInfo
    {
        /// <summary>
        /// Returns the grid's own list instance, not a copy, so readers share this grid's path
        /// list.
        /// </summary>
        public IList<string> TargetFavoriteContainerPath
        {
            get { return this.targetFavoriteContainerPath; }
        }

        #region DirectoryGridViewBase members

        protected override GridViewPresenter CreatePresenter()
        {
            return new FavoritesGridViewPresenter(this);
        }

        protected override GridViewSelectedRowOperationCollection CreateSelectedRowOperations()
        {
            GridViewSelectedRowOperationCollection result = base.CreateSelectedRowOperations();
            
            MoveFavoriteObjectOperation flattenOperation = new MoveFavoriteObjectOperation();
            flattenOperation.Title = Strings.Move;

            // Add the Move operation first
            result.Insert(0, flattenOperation);

            return result;
        }

        protected override ObjectNameColumn CreateObjectNameColumn()
        {
            return new FavoriteObjectNameColumn();
        }

        #endregion

        protected override IGridViewSelectedRowOperation CreateSelectedRowOperation(string operationName)
        {
            // The comparison is ordinal and case-sensitive, so only the exact name "delete" gets
            // the favorites-specific delete. Every other name goes to the base factory.
            if (StringComparer.Ordinal.Equals("delete", operationName))
            {
                return new DeleteFavoriteObjectOperation();
            }

            return base.CreateSelectedRowOperation(operationName);
        }

        #region ISearchDirectoryInfo members

        /// <summary>
        /// Searches are not limited to one domain or base object: no base path and subtree scope
        /// across all domains.
        /// </summary>
        bool Web.Common.Controls.GridView.ISearchDirectoryInfo.SearchInAllDomains
        {
            get { return true; }
        }

        string Web.Common.Controls.GridView.ISearchDirectoryInfo.BaseObjectPath
        {
            get { return null; }
        }

        ADS_SCOPEENUM Web.Common.Controls.GridView.ISearchDirectoryInfo.Scope
        {
            get { return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE; }
        }

        #endregion

        #region IControl members

        event EventHandler Web.Common.Controls.IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler Web.Common.Controls.IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler Web.Common.Controls.IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion

        #region Fields

        private List<string> targetFavoriteContainerPath = new List<string>();
        #endregion

    }
}
