/*
 * Event data carrying the TreeViewNodeInfo of a selected tree node; the constructor rejects null,
 * so SelectedNodeInfo is never null for any instance.
 */
using System;

using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class SelectTreeViewNodeEventArgs: EventArgs
	{
		private TreeViewNodeInfo selectedNodeInfo;

		public SelectTreeViewNodeEventArgs( TreeViewNodeInfo selectedNodeInfo )
		{
			if( selectedNodeInfo == null )
				throw new ArgumentNullException( "selectedNodeInfo" );

			this.selectedNodeInfo = selectedNodeInfo;
		}

		public TreeViewNodeInfo SelectedNodeInfo
		{ get { return this.selectedNodeInfo; } }
	}
}
