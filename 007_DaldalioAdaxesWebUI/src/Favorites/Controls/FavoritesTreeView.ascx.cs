/*
 * Tree view that takes its data from a favorites data source: CreateDataSource supplies that
 * source, and the public properties read and write straight through to it, so they keep no state
 * of their own.
 */
#region Using directives

using System.ComponentModel;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

#endregion Using directives


namespace Daldalio.Adaxes.Web.UI.Favorites.Controls {
    public class FavoritesTreeView: TreeView, IFavoritesTreeView {
        #region Properties

        public bool DisplayContainersOnly {
            get { return DataSource.DisplayContainersOnly; }
            set { DataSource.DisplayContainersOnly = value; }
        }

        /// <summary>
        /// Casts the base data source to the type CreateDataSource builds; any other type held
        /// there would make this throw InvalidCastException.
        /// </summary>
        protected new FavoritesTreeViewDataSource DataSource {
            get { return (FavoritesTreeViewDataSource) base.DataSource; }
        }

        #endregion Properties


        #region Functions

        protected override TreeViewDataSource CreateDataSource() {
            return new FavoritesTreeViewDataSource(HttpContextImpl.GetCurrent(Context));
        }

        #endregion Functions


        /// <summary>
        /// DefaultValue is designer and serialization metadata only; the actual value is whatever
        /// the data source holds.
        /// </summary>
        [DefaultValue(true)]
        public bool CanContainerInitiatePostBack {
            get { return DataSource.CanContainerInitiatePostBack; }
            set {  DataSource.CanContainerInitiatePostBack = value; }
        }

    }
}
