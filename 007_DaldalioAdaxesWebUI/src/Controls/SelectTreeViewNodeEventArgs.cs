using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Defines the event arguments of the
	/// <see cref="ManageDirectoryHierarchy.SelectTreeViewNode"/> event.
	/// </summary>
	public class SelectTreeViewNodeEventArgs : EventArgs
	{
        #region Fields

		/// <summary>
		/// This is assigned once in the constructor and is never null.
		/// </summary>
		private Web.ManageDirectory.TreeViewNodeInfo selectedNodeInfo;
        #endregion

        #region Construction

		/// <summary>
		/// Initializes a new instance of <see cref="SelectTreeViewNodeEventArgs"/> class.
		/// </summary>
		/// <param name="selectedNodeInfo">Information containing the selected node's DN, 
		/// its descriptive name and icon.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="selectedNodeInfo"/> is null.</exception>
		public SelectTreeViewNodeEventArgs(Web.ManageDirectory.TreeViewNodeInfo selectedNodeInfo)
		{
			// Null is rejected here so handlers can read SelectedNodeInfo without checking it.
			if(selectedNodeInfo == null)
			{
				throw new ArgumentNullException("selectedNodeInfo");
			}
			this.selectedNodeInfo = selectedNodeInfo;
		}
        #endregion

        #region Public properties

		/// <summary>
		/// Gets the selected node information: distinguished name, descriptive name and icon.
		/// </summary>
		/// <value>An instance of <see cref="Daldalio.Adaxes.Web.ManageDirectory.TreeViewNodeInfo"/> type
		/// that describes the selected node.</value>
		public Web.ManageDirectory.TreeViewNodeInfo SelectedNodeInfo
		{
			get { return selectedNodeInfo; }
        }
        #endregion
    }
}
