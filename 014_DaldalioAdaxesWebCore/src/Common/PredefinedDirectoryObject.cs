using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Represents a directory object which has a user-friendly display name and can be selected by default
	/// on an object selection page.
	/// </summary>
	public class PredefinedDirectoryObject
	{
		private string displayText;
		private DirectoryObjectReference objectReference;
		private bool useByDefault;

		/// <summary>
		/// Values are stored as passed. No argument is checked, so the display text and object
		/// reference may be null.
		/// </summary>
		public PredefinedDirectoryObject(string displayText, DirectoryObjectReference objectReference, bool useByDefault)
		{
			this.displayText = displayText;
			this.objectReference = objectReference;
			this.useByDefault = useByDefault;
		}

		/// <summary>
		/// Gets the display text of the directory object.
		/// </summary>
		public string DisplayText => displayText;

		/// <summary>
		/// Gets the reference to the directory object.
		/// </summary>
		public DirectoryObjectReference ObjectReference => objectReference;

		/// <summary>
		/// Gets a value indicates whether the directory object could be used by default, for example when listing
		/// available objects or as a default selection.
		/// </summary>
		public bool UseByDefault => useByDefault;
	}
}
