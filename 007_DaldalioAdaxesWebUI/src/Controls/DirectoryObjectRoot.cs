using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;

using ComponentArt.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Implements server side for fetching the root <see cref="TreeView"/> node
	/// according to the specified object path.
	/// </summary>
	public class DirectoryObjectRoot : DirectoryObjectRootBase
	{
		private string objectPath;

		/// <summary>
		/// Gets or sets the path of a directory object the root node will represent.
		/// </summary>
		/// <value>A string representing the object path.</value>
		public string ObjectPath
		{
			get
			{
				return this.objectPath;
			}
			set
			{
				this.objectPath = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectRoot"/> class.
		/// </summary>
		public DirectoryObjectRoot() : base()
		{
		}

		/// <summary>
		/// Creates an instance of the <see cref="TreeViewNodeInfo"/> class representing
		/// the root <see cref="TreeViewNode"/> and populates its child node collection.
		/// </summary>
		/// <param name="executionContext">An <see cref="ExecutionContext"/>
		/// object representing an execution context on whose behalf the
		/// AdaxesNetService will perform the operation.</param>
		/// <param name="objectTypes">Collection of object types that will be
		/// fetched from the server.</param>
		/// <returns>The root node.</returns>
		/// <exception cref="ArgumentNullException"><para><paramref name="executionContext"/> is a <see langword="null"/> reference.</para>
		/// <para>--or--</para>
		/// <para><paramref name="objectTypes"/> is a <see langword="null"/> reference.</para></exception>
		public override TreeViewNodeInfo CreateNodeInfo(ExecutionContext executionContext, ICollection<string> objectTypes)
		{
			if (executionContext == null)
			{
				throw new ArgumentNullException("executionContext");
			}
			if (objectTypes == null)
			{
				throw new ArgumentNullException("objectTypes");
			}

			DirectoryObjectExtraInfo folderItemExtra = new DirectoryObjectExtraInfo(
				new DirectoryObjectInfo(ObjectPath, null),
				this.SortByObjectType,
				this.ObjectTypeSortDirection);

			string displayName;
			// An explicit Text overrides the derived object name, and an empty string counts as
			// not set.
			if (String.IsNullOrEmpty(this.Text))
			{
				displayName = folderItemExtra.ObjectInfo.Name;
			}
			else
			{
				displayName = this.Text;
			}

			// The display name is passed twice, once as the node text and once in its second text
			// slot.
			TreeViewNodeInfo rootNode = new TreeViewNodeInfo(
				displayName,
				this.Icon,
				this.IconBusy,
				this.Expanded,
				displayName,
				folderItemExtra);

			// Collapsed roots are returned without children so that nothing is fetched from the
			// server until the node is expanded.
			if (this.Expanded)
			{
				AddChildren(rootNode, executionContext, objectTypes);
			}

			return rootNode;
		}
	}
}
