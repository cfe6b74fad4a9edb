/*
 * Builds a directory searcher over one base object, resolved from the scope's key through the
 * context's object provider. The depth picks the searcher: the object itself, one level, the
 * subtree, or the subtree minus the base. A base class that is unreadable in the filter context
 * raises a not-found error. The builder also reports the managed domain when the base is a
 * domainDns object, and skips the app-specific filter for backend objects.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	[ServiceRegistration]
	public class ChildObjectsScopeDirectorySearcherBuilder : FilterAwareScopeDirectorySearcherBuilder<ChildObjectsDirectorySearchScope>
	{
		/// <summary>
		/// Set by the first GetBaseObject call from the scope's key; later calls re-read the object
		/// by the cached instance's DN.
		/// </summary>
		private IDirectoryObject baseObject;

		public ChildObjectsScopeDirectorySearcherBuilder(ChildObjectsDirectorySearchScope scope, ICreateDirectorySearcherContext context) :
				base(scope, context)
		{
		}

		protected override IDirectorySearcher BuildSearcherCore(IDirectorySearchScopeFilterSetter filterSetter)
		{
			if (filterSetter == null)
				throw new ArgumentNullException("filterSetter");

			var baseObject = GetBaseObject();
			string baseObjectDN = baseObject.GetObjectDN();
			IBuildLdapFilterContext buildLdapFilterContext = CreateBuildLdapFilterContext(baseObjectDN);

			// Throws before any searcher is created when the base object's class is not readable
			// under the filter context.
			if (!buildLdapFilterContext.IsObjectTypeReadable(baseObject.Class))
				throw new DirectoryObjectNotFoundException();

			IDirectorySearcher searcher;
			switch (Scope.Depth)
			{
				case ChildObjectsDirectorySearchScopeDepth.BaseObject:
					searcher = baseObject.FindSelf();
					filterSetter.SetFilters(searcher, baseObjectDN, buildLdapFilterContext);
					break;

				case ChildObjectsDirectorySearchScopeDepth.OneLevel:
					searcher = baseObject.FindChildObject(false);
					filterSetter.SetFilters(searcher, baseObjectDN, buildLdapFilterContext);
					break;

				case ChildObjectsDirectorySearchScopeDepth.Descendants:
					searcher = baseObject.FindChildObject(true);
					filterSetter.SetFilters(searcher, baseObjectDN, buildLdapFilterContext);
					// Descendants reuses the subtree searcher and ANDs in a negated
					// distinguishedName match on the base DN, so the base itself drops out of the
					// results.
					string filter = FilterBuilder.CreateNegation(FilterBuilder.Create("distinguishedName", baseObjectDN));
					searcher.SearchFilter = FilterBuilder.CombineWithAnd(searcher.SearchFilter, filter);
					break;

				case ChildObjectsDirectorySearchScopeDepth.Subtree:
					searcher = baseObject.FindChildObject(true);
					filterSetter.SetFilters(searcher, baseObjectDN, buildLdapFilterContext);
					break;

				default:
					throw new ArgumentException(Strings.ErrorScopeDepthIsInvalid);
			}
			return searcher;
		}

		protected override IList<ManagedDomain> GetManageDomainsBelongToScope()
		{
			// Only the BaseObject and Subtree depths, where the base itself is in range, may
			// report a domain; the other depths return an empty list.
			if (Scope.Depth != ChildObjectsDirectorySearchScopeDepth.BaseObject
				&& Scope.Depth != ChildObjectsDirectorySearchScopeDepth.Subtree)
			{
				return Array.Empty<ManagedDomain>();
			}

			var dnKey = Scope.BaseObject as DNDirectoryObjectKey;
			// A DN key whose leaf RDN type is not dc returns early without fetching the object;
			// other key kinds still need the object's class to decide.
			if (dnKey != null && !StringComparer.OrdinalIgnoreCase.Equals(dnKey.DN.Leaf.RdnPart.Type, "dc"))
				return Array.Empty<ManagedDomain>();

			var baseObject = GetBaseObject();
			if (!StringComparer.OrdinalIgnoreCase.Equals(baseObject.Class, "domainDns"))
				return Array.Empty<ManagedDomain>();

			return new[] { Context.ManagedDomainsUtils.GetObjectDomain(baseObject.GetObjectDN()) };
		}

		protected override bool ShouldApplyAppSpecificADFilter()
		{
			return !GetBaseObject().IsBackendObject;
		}

		private IDirectoryObject GetBaseObject()
		{
			if (baseObject == null)
			{
				if (Scope.BaseObject == null)
					throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);

				baseObject = Context.DirectoryObjectProvider.GetObject(Scope.BaseObject);
			}
			else
			{
				// On later calls, the object is fetched again through GetObjectFast using the DN
				// of the first instance, instead of returning the cached instance.
				string dn = baseObject.GetObjectDN();
				return Context.DirectoryObjectProvider.GetObjectFast(new DNDirectoryObjectKey(dn));
			}

			return baseObject;
		}
	}
}
