/*
 * Builds LDAP filter strings for one or several object classes or a default filter, checks whether
 * an object type is readable, and lists container and readable types.
 */
using System.Collections.Generic;


namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	using System.Collections.Generic;

	public interface IBuildLdapFilterContext
	{
		bool IsObjectTypeReadable(string objectType);
		string CreateObjectTypeFilter(string objectClass);
		string CreateObjectTypesFilter(ICollection<string> objectClasses);
		string CreateDefaultFilter();
		IList<string> GetContainerObjectTypes();
		string[] GetReadableObjectTypes();
	}	
}
