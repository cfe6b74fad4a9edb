/*
 * Takes an LDAP filter string and returns a resolved filter string.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
	public interface IPropertySearchCriterionValueReferenceResolver
	{
		string Resolve(string ldapFilter);
	}
}
