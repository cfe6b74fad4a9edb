using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
	/// <summary>
	/// Implements 'Move Object' grid row operation in 'My Favorites' page
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506")]
	public class MoveFavoriteObjectOperation : GridViewSelectedRowOperation
	{
		/// <summary>
		/// The path of target container for 'Move Object' grid row operation.
		/// </summary>
		private IList<string> targetContainerPath;

		/// <summary>
		/// Determines the name of the client side script component responsible for the roll up button implementation.
		/// </summary>
		/// <value><c>"Daldalio.Adaxes.RollupButtonOperation"</c></value>
		protected override string ScriptTypeName
		{
			get
			{
				return "Daldalio.Adaxes.RollupButtonOperation";
			}
		}

		/// <summary>
		/// Create a <see cref="FavoritesRollupButton"/> control for 'Move Object' operation in 'My Favorites' Page.
		/// </summary>
		/// <returns>A <see cref="FavoritesRollupButton"/> control for 'Move Object' operation in 'My Favorites' Page.</returns>
		protected override Control CreateControl()
		{
			// The container panel is tagged before the button is built so the row item is styled
			// for a roll-up button.
			ControlParentPanel.CssClass = Web.Utils.HtmlUtils.AddCssClass(ControlParentPanel.CssClass, "itemWithRollupButton");
			FavoritesRollupButton moveFavoriteObjectRollupButton = new FavoritesRollupButton();
			moveFavoriteObjectRollupButton.ID = "MoveFavBtn";
			// Only containers are listed, since a favourite can be moved only into a folder, not
			// onto another object.
			moveFavoriteObjectRollupButton.TreeView.DisplayContainersOnly = true;
            moveFavoriteObjectRollupButton.ShowSubmitButton = true;
			moveFavoriteObjectRollupButton.DisabledHoverBehavior = true;
			moveFavoriteObjectRollupButton.ShowRefreshButton = false;
			moveFavoriteObjectRollupButton.ShowManageFavoritesButton = false;
			moveFavoriteObjectRollupButton.ContentMinimumWidth = 250;
			moveFavoriteObjectRollupButton.ContentMinimumHeight = 290;
			// Roots load only when the panel opens, so rendering the grid does not query the
			// favourites tree for every row.
			moveFavoriteObjectRollupButton.LoadRootsOnlyAfterOpening = true;
			moveFavoriteObjectRollupButton.Caption = Title;
			moveFavoriteObjectRollupButton.CaptionLabelCssClass = "grid-operation-link";
			moveFavoriteObjectRollupButton.SubmitButtonText = global::Resources.Strings.Move;
			moveFavoriteObjectRollupButton.TreeViewNodeSelected += FavoritesRollupButton_TreeViewNodeSelected;
			return moveFavoriteObjectRollupButton;
		}

		/// <summary>
		/// Create a <see cref="MoveFavoriteObjectOperationExecutor"/>.
		/// </summary>
		/// <returns>The new instance of <see cref="MoveFavoriteObjectOperationExecutor"/>.</returns>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			// The source is the folder the grid currently shows; the target is the path captured
			// when a tree node was selected, and stays null if no valid node was picked.
			return new MoveFavoriteObjectOperationExecutor(((FavoritesGridView)ParentGridView).TargetFavoriteContainerPath, targetContainerPath);
		}

		/// <summary>
		/// Handles <see cref="FavoritesRollupButton.TreeViewNodeSelected"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="Daldalio.Adaxes.Web.Common.Controls.TreeViewNodeEventArgs"/> that contains the event data.</param>
		private void FavoritesRollupButton_TreeViewNodeSelected(object sender, TreeViewNodeEventArgs e)
		{
			string nodeExtraInfo = e.NodeExtraInfo;
			// A node whose extra info yields no path leaves the operation unmarked, so nothing is
			// executed for it.
			if (!FavoritesTreeViewDataSource.TryExtractPathFromExtraInfo(nodeExtraInfo, out targetContainerPath))
			{
				return;
			}

			// The target path must be stored before the operation is flagged and raised, because
			// the executor is created from it.
			MustBeExecuted = true;
			OnSelectedForExecution(EventArgs.Empty);
		}
	}
}
