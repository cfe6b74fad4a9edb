namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies operations that can be performed on directory objects.
	/// </summary>
	public enum DirectoryObjectOperationType
	{
		/// <summary>
		/// Specifies directory object properties viewing.
		/// </summary>
		View = 0,

		/// <summary>
		/// Specifies new directory object creation.
		/// </summary>
		Create = 1,

		/// <summary>
		/// Specifies directory object properties editing.
		/// </summary>
		Edit = 2,

		/// <summary>
		/// Specifies directory object renaming.
		/// </summary>
		Rename = 3
	}

}
