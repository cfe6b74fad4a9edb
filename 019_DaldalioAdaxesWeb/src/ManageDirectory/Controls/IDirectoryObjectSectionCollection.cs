using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a collection of sections of a <see cref="IDirectoryObjectFormView"/> control.
	/// </summary>
	public interface IDirectoryObjectSectionCollection : ICollection<IDirectoryObjectSection>
	{
		/// <summary>
		/// Instantiates and returns a new object of the specified type.
		/// </summary>
		IDirectoryObjectSection CreateSection(DirectoryObjectSectionType sectionType);
	}
}
