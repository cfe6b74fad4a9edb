/*
 * Holds the settings for an object selection: the base object, a filter string, whether only
 * direct children of the base are searched and whether several objects may be picked.
 */
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public class SelectObjectParameters
	{
		private DirectoryObjectReference baseObject;
		private string filter;
		private bool directChildrenOnly;
		private bool allowMultipleSelection;

		/// <summary>
		/// Assigns all four fields through one tuple with no validation, so null base object or
		/// filter values are stored as given.
		/// </summary>
		public SelectObjectParameters(DirectoryObjectReference baseObject, string filter, bool directChildrenOnly,
			bool allowMultipleSelection) => (this.baseObject, this.filter, this.directChildrenOnly,
			this.allowMultipleSelection) = (baseObject, filter, directChildrenOnly, allowMultipleSelection);

		public DirectoryObjectReference BaseObject => this.baseObject;

		public string Filter => this.filter;

		public bool DirectChildrenOnly => this.directChildrenOnly;

		public bool AllowMultipleSelection => this.allowMultipleSelection;
	}
}
