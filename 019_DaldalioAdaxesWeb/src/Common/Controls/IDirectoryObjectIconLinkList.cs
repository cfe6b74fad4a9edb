namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Represents a list of icon links and associates each link
	/// with <see cref="DirectoryObjectReference"/>.
	/// </summary>
	public interface IDirectoryObjectIconLinkList : IIconLinkList {
		/// <summary>
		/// Displays the specified items.
		/// </summary>
		/// <param name="directoryObjectReferences">
		/// Array of objects to be associated with each item link of the control.
		/// </param>
		void DisplayItems( DirectoryObjectReference[] directoryObjectReferences );
	}
}
