/*
 * Converts search criteria between LDAP filter strings and filter DTOs in both directions, and
 * produces text descriptions of a filter.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
	using System;
	using Daldalio.Adaxes.Web.Core.Common;

	public interface IPropertySearchCriterionConvert
	{
		SearchCriteriaFilterDto ConvertFromLdapFilter(string ldapFilter);
		/// <summary>
		/// The object type builder is an optional string-to-string function that is null when
		/// callers omit it.
		/// </summary>
		string ConvertToLdapFilter(SearchCriteriaFilterDto filter, Func<string,string> customObjectTypeBuilder = null);

		string[] GetCriteriaFilterDescriptions(SearchCriteriaFilterDto filterDto);
	}
}
