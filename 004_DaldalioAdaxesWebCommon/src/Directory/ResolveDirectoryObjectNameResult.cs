/*
 * Outcome of resolving one name. It holds either an object, with a flag saying it was found
 * outside the search scope, or only a display name when no single object was found.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class ResolveDirectoryObjectNameResult
	{
		private DirectoryObject directoryObject;
		private bool isDirectoryObjectOutOfScope;

		private string displayName;

		public ResolveDirectoryObjectNameResult(DirectoryObject directoryObject,
			bool isDirectoryObjectOutOfScope)
		{
			if (directoryObject == null)
				throw new ArgumentNullException("directoryObject");

			this.directoryObject = directoryObject;
			this.isDirectoryObjectOutOfScope = isDirectoryObjectOutOfScope;
		}

		/// <summary>
		/// In this form DirectoryObject stays null and the flag stays false, so a null object marks
		/// an unresolved name.
		/// </summary>
		public ResolveDirectoryObjectNameResult(string displayName)
		{
			this.displayName = displayName;
		}

		public DirectoryObject DirectoryObject
		{
			get { return this.directoryObject; }
		}

		public bool IsDirectoryObjectOutOfScope
		{
			get { return this.isDirectoryObjectOutOfScope; }
		}

		public string DisplayName
		{
			get { return this.displayName; }
		}
	}
}
