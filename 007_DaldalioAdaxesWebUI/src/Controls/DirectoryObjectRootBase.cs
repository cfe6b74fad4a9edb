using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using ComponentArt.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Base class for implementing server side objects for
	/// populating the root TreeView node with child
	/// TreeView nodes according to the specified
	/// object path.
	/// </summary>
	public abstract class DirectoryObjectRootBase : BrowseDirectoryRoot
	{
		/// <summary>
		/// Win32 error code that is turned into an HRESULT below and compared with the COM error
		/// code.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		/// <summary>
		/// Adds child nodes to the specified node.
		/// </summary>
		/// <param name="nodeInfo">A parent node to which child nodes are added.</param>
		/// <param name="executionContext">An <see cref="ExecutionContext"/>
		/// object representing an execution context on whose behalf the
		/// AdaxesNetService will perform the operation.</param>
		/// <param name="objectTypes">Collection of object types that will be
		/// fetched from the server.</param>
		protected static void AddChildren(TreeViewNodeInfo nodeInfo, ExecutionContext executionContext, ICollection<string> objectTypes)
		{
			// Unlike most tree roots, a missing container here is not an error.
			if (nodeInfo == null)
			{
				throw new ArgumentNullException("nodeInfo");
			}
			if (executionContext == null)
			{
				throw new ArgumentNullException("executionContext");
			}
			if (objectTypes == null)
			{
				throw new ArgumentNullException("objectTypes");
			}

			try
			{
				ICollection<TreeViewNodeInfo> children = BrowseDirectoryRollupButton.FetchChildObjects(nodeInfo, executionContext, objectTypes);

				foreach (TreeViewNodeInfo child in children)
				{
					nodeInfo.Nodes.Add(child);
				}
			}
			catch (COMException e)
			{
				// Ignore containers that do not exist.
				if (e.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
				{
					throw;
				}
			}
		}
	}
}
