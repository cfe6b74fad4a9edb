namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	/// <summary>
	/// Values are explicit and may be stored, so keep them stable.
	/// </summary>
	public enum DirectoryObjectReferenceType
	{
		DirectoryObject = 0,
		Template = 1,
		/// <summary>
		/// User provided name in Adaxes notation, but it was 
		/// not possible to determine if it is a user or a template
		///</summary>
		UnknownObject = 2
	}
}
