using System;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Results of applying protected from deletion rights change.
	/// </summary>
	[Flags]
	public enum SetProtectedFromDeletionChanges
	{
		/// <summary>
		/// No changes are made.
		/// </summary>
		None,
		/// <summary>
		/// Object's own ACL has been changed.
		/// </summary>
		ObjectModified,
		/// <summary>
		/// The parent's ACL has been changed.
		/// </summary>
		ParentModified,
	}
}
