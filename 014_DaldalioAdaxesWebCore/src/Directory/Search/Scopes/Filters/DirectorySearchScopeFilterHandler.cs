/*
 * Base for handlers that turn one concrete scope filter type into filter setters, which later
 * write an LDAP filter onto a directory searcher. CreateFilterSetters resolves the filter's LDAP
 * template once and passes the result to both subclass factories: one for the domain DNS setter,
 * one for the other setters. Each setter's SetFilters builds a type-specific filter and falls back
 * to the context's default filter when that filter is empty. It then ANDs in the resolved template
 * and ANDs the result onto the searcher's existing filter.
 */
using System;

using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public abstract class DirectorySearchScopeFilterHandler<T> : IDirectorySearchScopeFilterHandler where T : DirectorySearchScopeFilter
	{
		public virtual bool CanHandle(DirectorySearchScopeFilter filter)
		{
			if (filter == null)
			{
				return false;
			}

			// The type must match exactly, so a subclass of T is not handled by this handler.
			return filter.GetType() == typeof(T);
		}

		public DirectorySearchScopeFilterSetters CreateFilterSetters(DirectorySearchScopeFilter filter, ICreateDirectorySearcherContext context)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// The cast throws InvalidCastException when the filter is not a T, so callers must
			// check CanHandle first.
			T theFilter = (T)filter;

			string resolvedLdapFilter = null;
			if (!string.IsNullOrEmpty(theFilter.LdapFilterTemplate))
			{
				// Substituted values are encoded for use inside an LDAP filter. A null or empty
				// template leaves the resolved filter null for both factories.
				resolvedLdapFilter = context.ResolveValueReferences(theFilter.LdapFilterTemplate, ResolveValueReferenceOptions.EncodeForLdapFilter);
			}

			IDirectorySearchScopeFilterSetter filterSetterForDomainDns = this.CreateDomainDnsFilterSetter(theFilter, resolvedLdapFilter, context);
			IDirectorySearchScopeFilterSetter[] filterSetters = this.CreateFilterSettersCore(theFilter, resolvedLdapFilter, context);

			return new DirectorySearchScopeFilterSetters(filterSetterForDomainDns, filterSetters);
		}

		protected abstract IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
			T filter,
			string resolvedLdapFilter,
			ICreateDirectorySearcherContext context);
		protected abstract IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
			T filter,
			string resolvedLdapFilter,
			ICreateDirectorySearcherContext context);

		protected abstract class DirectorySearchScopeFilterSetter : IDirectorySearchScopeFilterSetter
		{
			private T filter;
			private string additionalLdapFilter;
			private ICreateDirectorySearcherContext createSearcherContext;

			protected DirectorySearchScopeFilterSetter(
				T filter,
				string additionalLdapFilter,
				ICreateDirectorySearcherContext createSearcherContext)
			{
				if (filter == null)
				{
					throw new ArgumentNullException("filter");
				}

				if (createSearcherContext == null)
				{
					throw new ArgumentNullException("createSearcherContext");
				}

				this.filter = filter;
				this.additionalLdapFilter = additionalLdapFilter;
				this.createSearcherContext = createSearcherContext;
			}

			public void SetFilters(IDirectorySearcher searcher, string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
			{
				if (searcher == null)
				{
					throw new ArgumentNullException("searcher");
				}

				Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, "baseObjectDN");

				if (buildFilterContext == null)
				{
					throw new ArgumentNullException("buildFilterContext");
				}

				// An empty type filter falls back to the default filter, which is null when every
				// object type is readable.
				string ldapFilter = this.BuildLdapFilter(baseObjectDN, buildFilterContext);
				if (string.IsNullOrEmpty(ldapFilter))
				{
					ldapFilter = buildFilterContext.CreateDefaultFilter();
				}

				ldapFilter = Daldalio.Adaxes.Ldap.FilterBuilder.CombineWithAnd(ldapFilter, this.additionalLdapFilter);
				// The filter is ANDed onto whatever the searcher already holds, so several setters
				// applied to one searcher narrow it step by step.
				searcher.SearchFilter = Daldalio.Adaxes.Ldap.FilterBuilder.CombineWithAnd(searcher.SearchFilter, ldapFilter);

				Daldalio.Adaxes.Adsi.Search.DirectorySearchResultFilter resultFilter = this.GetSearchResultFilter();
				// A null result filter leaves any earlier SearchResultFilter in place.
				if (resultFilter != null)
				{
					searcher.SearchResultFilter = resultFilter;
				}
			}

			protected T Filter
			{
				get
				{
					return this.filter;
				}
			}

			protected ICreateDirectorySearcherContext CreateSearcherContext
			{
				get
				{
					return this.createSearcherContext;
				}
			}

			protected string AdditionalLdapFilter
			{
				get
				{
					return this.additionalLdapFilter;
				}
			}

			protected abstract string BuildLdapFilter(string baseObjectDN, IBuildLdapFilterContext buildFilterContext);

			protected virtual Daldalio.Adaxes.Adsi.Search.DirectorySearchResultFilter GetSearchResultFilter()
			{
				return null;
			}
		}

		protected abstract class ConstantDirectorySearchScopeFilterSetter : DirectorySearchScopeFilterSetter
		{
			private string resultFilter;

			protected ConstantDirectorySearchScopeFilterSetter(
				T filter,
				string additionalLdapFilter,
				ICreateDirectorySearcherContext createSearcherContext)
				:
				base(filter, additionalLdapFilter, createSearcherContext)
			{ }

			protected override string BuildLdapFilter(string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
			{
				if (buildFilterContext == null)
				{
					throw new ArgumentNullException("buildFilterContext");
				}

				// The filter is built once per setter instance and reused on later calls, which
				// ignore baseObjectDN and any other context passed then. A null result is not
				// cached and is rebuilt on the next call.
				if (this.resultFilter != null)
				{
					return this.resultFilter;
				}

				this.resultFilter = this.BuildLdapFilterCore(buildFilterContext);
				return this.resultFilter;
			}

			protected abstract string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext);
		}
	}
}
