/*
 * Abstract base for a root entry of a directory browsing tree. Subclasses build the tree node
 * through CreateNodeInfo from an execution context and a set of object types. The base only holds
 * display settings: text, the normal and busy icons, whether the node starts expanded, and whether
 * and in which direction children are sorted by object type.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web
{
	public abstract class BrowseDirectoryRoot
	{
		private bool expanded;
		private string icon;
		private string iconBusy;
		private SortDirection objectTypeSortDirection;
		private bool sortByObjectType;
		private string text;

		public abstract TreeViewNodeInfo CreateNodeInfo(ExecutionContext executionContext, ICollection<string> objectTypes);

		public bool Expanded
		{
			get { return expanded; }
			set { expanded = value; }
		}

		public string Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		public string IconBusy
		{
			get { return iconBusy; }
			set { iconBusy = value; }
		}

		public SortDirection ObjectTypeSortDirection
		{
			get { return objectTypeSortDirection; }
			set { objectTypeSortDirection = value; }
		}

		public bool SortByObjectType
		{
			get { return sortByObjectType; }
			set { sortByObjectType = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
	}
}
