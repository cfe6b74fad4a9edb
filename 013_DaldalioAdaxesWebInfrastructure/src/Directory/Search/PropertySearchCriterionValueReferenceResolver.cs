/*
 * Expands value references inside an LDAP filter without reading any directory object. The
 * resolution context has no aliases, a value retriever that knows only "adm-CurrentDateTime", and
 * a syntax detector that reports Int64 for that name and Unknown for every other. The filter is
 * placed as the single value under a fixed key in a one-entry dictionary and passed to
 * ValueReferenceResolver. The result is read back under the same key. When the key is missing or
 * its value array is null or empty, the original filter is returned unchanged.
 */
using Autofac;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Ldap.Filter.PropertyCriteria;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search
{
	[ServiceRegistration(typeof(IPropertySearchCriterionValueReferenceResolver))]
	public class PropertySearchCriterionValueReferenceResolver : IPropertySearchCriterionValueReferenceResolver
	{
		public string Resolve(string ldapFilter)
		{
			// An empty alias list, so no property alias can be resolved.
			IPropertyAliasResolver propertyAliasResolver = new PlainPropertyAliasResolver(Array.Empty<IAdmAttributeAlias>());
			IPropertyValueRetriever valueRetriever = new PlainPropertyValueRetriever();
			IPropertySyntaxDetector propertySyntaxDetector = new PlainPropertySyntaxDetector();

			ResolveValueReferenceContext resolveContext = new ResolveValueReferenceContext(
				propertyAliasResolver,
				valueRetriever,
				propertySyntaxDetector);
			// Capacity 1, because the dictionary only ever holds this one entry.
			Dictionary<string, object[]> ldapFilters = new Dictionary<string, object[]>(1);
			ldapFilters.Add("98118DD0-5CA6-4FE5-8D8D-4264B035170F", new object[] { ldapFilter });

			ValueReferenceResolver valueReferenceResolver =
				new ValueReferenceResolver(ldapFilters,
					resolveContext);

			IDictionary<string, object[]> resolvedValues = valueReferenceResolver.ResolveAllValueReferences(true);
			object[] resolvedLdapFilter;
			// The same fixed key as above must be used here, or the lookup fails and the
			// unresolved filter is returned.
			if (!resolvedValues.TryGetValue("98118DD0-5CA6-4FE5-8D8D-4264B035170F", out resolvedLdapFilter))
				return ldapFilter;

			if (resolvedLdapFilter == null || resolvedLdapFilter.Length == 0)
				return ldapFilter;

			// Only the first resolved value is used, and it is cast to string.
			return (string)resolvedLdapFilter[0];
		}

		/// <summary>
		/// Serves a value only for "adm-CurrentDateTime", matched ignoring case. Every other
		/// property gets null.
		/// </summary>
		private class PlainPropertyValueRetriever : PropertyValueRetriever
		{
			public override object[] GetPropertyValues(string propertyName)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-CurrentDateTime"))
					return new object[] { DateTime.Now.ToFileTime() };
				return null;
			}
		}

		/// <summary>
		/// Reports Int64 for "adm-CurrentDateTime", matched ignoring case, to fit the file-time
		/// number given by the retriever above. All other names get Unknown.
		/// </summary>
		private class PlainPropertySyntaxDetector : IPropertySyntaxDetector
		{
			public Daldalio.Adaxes.Directory.Schema.Syntax DetectSyntax(string propertyName)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-CurrentDateTime"))
					return Daldalio.Adaxes.Directory.Schema.Syntax.Int64;
				return Daldalio.Adaxes.Directory.Schema.Syntax.Unknown;
			}
		}
	}
}
