using System.Security.Permissions;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a special button that opens a
	/// tree view of directory objects.
	/// </summary>
	public class BrowseDirectoryTreeViewRollupButton : TreeViewRollupButton
	{
		#region Properties

		/// <summary>
		/// Gets the tree view of directory objects presented
		/// when the button is clicked.
		/// </summary>
		public new BrowseDirectoryTreeView TreeView
		{
			get
			{
				return (BrowseDirectoryTreeView)base.TreeView;
			}
		}

		/// <summary>
		/// Gets the text of this button.
		/// </summary>
		protected override string DefaultCaption
		{
			get
			{
				return global::Resources.Strings.Browse;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Creates a tree view presented when the button is
		/// clicked.
		/// </summary>
		protected override TreeView CreateTreeView()
		{
			// Overriding this keeps the TreeView cast above valid.
			return new BrowseDirectoryTreeView();
		}

		#endregion Methods
	}
}
