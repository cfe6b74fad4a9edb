using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Service;

/// <summary>
/// Defines a method that can create an instance of <see cref="DirectoryObjectDto"/>
/// from an <see cref="AdmSearchResult"/>.
/// </summary>
public interface IDirectoryObjectDtoFactory
{
	/// <summary>
	/// Retrieves all properties implicitly required for creating a DTO object of
	/// one of specified types.
	/// </summary>
	/// <param name="objectTypes">One or more LDAP class names of DTO objects to
	/// get properties for.</param>
	/// <returns>An array of LDAP names of directory attributes needed to create
	/// DTO objects of specified types.</returns>
	string[] GetPropertiesToLoad(params string[] objectTypes);

	/// <summary>
	/// Creates a new instance of <see cref="DirectoryObjectDto"/> from an
	/// <see cref="AdmSearchResult"/>.
	/// </summary>
	/// <param name="searchResult">The <see cref="AdmSearchResult"/> with
	/// information about the object.</param>
	DirectoryObjectDto CreateObject(AdmSearchResult searchResult);
}
