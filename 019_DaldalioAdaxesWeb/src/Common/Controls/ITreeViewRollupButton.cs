/*
 * Rollup button hosting a tree view, with a TreeViewNodeSelected event carrying
 * TreeViewNodeEventArgs.
 */
using System;
using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ITreeViewRollupButton

	public interface ITreeViewRollupButton : IRollupButton
	{
		event EventHandler<TreeViewNodeEventArgs> TreeViewNodeSelected;

		ITreeView TreeView { get; }
	}

	#endregion
}
