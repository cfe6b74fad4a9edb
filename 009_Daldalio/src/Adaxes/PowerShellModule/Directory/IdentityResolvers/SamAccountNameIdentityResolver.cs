/*
 * Finds an object by account name in two ways. CreateResolvingSearcher builds a subtree search
 * that combines the type's filter with the name condition. CreateCriteria gives the same condition
 * for all object types, and the base Resolve applies it only when a global search is allowed. Both
 * protected overloads that take the identifier string are virtual, and a subclass can override
 * them to change the name condition, as the computer resolver does by also trying the name with
 * "$".
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Resolves a directory object by its account name (sAMAccountName), searching the partition
	/// given with -Partition or else the connection's domain.
	/// </summary>
	internal class SamAccountNameIdentityResolver : IdentityResolver
	{
		protected override DirectoryObjectSearcher CreateResolvingSearcher(IdentityResolvingContext context)
		{
			string identifier = context.Identity as string;
			// An identity that is not a string, or is empty, is not of this form. Returning null
			// lets ResolveIdentity try the next resolver.
			if (string.IsNullOrEmpty(identifier))
			{
				return null;
			}

			string filter = CreateSearchFilter(identifier);
			// A null type filter leaves the search unrestricted by type. Otherwise the name must
			// also match the type's own filter.
			string typeFilter = context.TypeDescriptor.FetchObjectLdapFilter;
			if (typeFilter != null)
			{
				filter = FilterBuilder.CombineWithAnd(typeFilter, filter);
			}

			// The partition from the context takes precedence over the connection's default naming
			// context.
			var searcher = context.Connection.CreateSearcher(
				context.Partition ?? context.Connection.RootDse.DefaultNamingContext);
			searcher.Settings.SearchFilter = filter;
			searcher.Settings.SearchScope = ADSearchScope.Subtree;
			searcher.Settings.ChaseReferrals = true;
			return searcher;
		}

		protected override Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(IdentityResolvingContext context)
		{
			string identifier = context.Identity as string;
			// This uses the same rule as the searcher, so a non-string identity yields no
			// criteria.
			return string.IsNullOrEmpty(identifier) ? null : CreateCriteria(identifier);
		}

		protected virtual string CreateSearchFilter(string identifier)
		{
			if (identifier == null)
			{
				throw new ArgumentNullException("identifier");
			}
			return FilterBuilder.Create("sAMAccountName", identifier);
		}

		protected virtual Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(string identifier)
		{
			if (identifier == null)
			{
				throw new ArgumentNullException("identifier");
			}

			// "*" applies the condition to every object type, with one value for an exact match on
			// the name.
			return new Daldalio.Adaxes.Directory.Criteria.Criteria()
				.AddType(
					"*",
					new SimpleCriteriaItem
					{
						Property = "sAMAccountName",
						Operator = "eq",
						Values = { identifier }
					});
		}
	}
}
