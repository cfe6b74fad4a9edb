/*
 * Settings for picking directory objects: the base object to start from, a filter string, whether
 * to look only at direct children, and whether more than one object may be picked. The values are
 * fixed at construction and returned unchanged.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class SelectObjectParameters
	{
		private DirectoryObjectReference	baseObject;
		private string						filter;
		private bool						directChildrenOnly;
		private bool						allowMultipleSelection;

		public SelectObjectParameters(DirectoryObjectReference baseObject,
			string filter, bool directChildrenOnly, bool allowMultipleSelection)
		{
			this.baseObject				= baseObject;
			this.filter					= filter;
			this.directChildrenOnly		= directChildrenOnly;
			this.allowMultipleSelection	= allowMultipleSelection;
		}

		public DirectoryObjectReference BaseObject
		{
			get
			{
				return this.baseObject;
			}
		}
		public string Filter
		{
			get
			{
				return this.filter;
			}
		}
		public bool DirectChildrenOnly
		{
			get
			{
				return this.directChildrenOnly;
			}
		}
		public bool AllowMultipleSelection
		{
			get
			{
				return this.allowMultipleSelection;
			}
		}
	}
}
