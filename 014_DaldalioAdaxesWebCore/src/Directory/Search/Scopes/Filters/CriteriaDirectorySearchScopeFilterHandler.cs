/*
 * Builds filter setters for a criteria include-only filter: one setter for ordinary searches, and
 * the same kind for domain roots unless the filter's explicit types leave out domainDns. When the
 * filter is built, the setter narrows object types to readable ones, converts the criteria to LDAP
 * through the injected converter, and resolves value references in the result. Both collaborators
 * are required and are passed to every setter created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class CriteriaDirectorySearchScopeFilterHandler: DirectorySearchScopeFilterHandler<CriteriaDirectorySearchScopeFilter>
    {
        private IPropertySearchCriterionConvert criterionConvert;
        private IPropertySearchCriterionValueReferenceResolver valueRefResolver;

        public CriteriaDirectorySearchScopeFilterHandler(IPropertySearchCriterionConvert criterionConvert,
            IPropertySearchCriterionValueReferenceResolver valueRefResolver)
        {
            if (criterionConvert == null)
            {
                throw new ArgumentNullException("criterionConvert");
            }
            if (valueRefResolver == null)
            {
                throw new ArgumentNullException("valueRefResolver");
            }

            this.criterionConvert = criterionConvert;
            this.valueRefResolver = valueRefResolver;
        }

        protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(CriteriaDirectorySearchScopeFilter filter, 
            string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // An empty type list keeps domain roots in; otherwise domainDns must appear, compared
            // case-insensitively. For example, {user, group} gives null and {DOMAINDNS} gives a
            // setter.
            if (filter.ObjectTypes.Length > 0)
            {
                bool found = false;
                foreach (string objectType in filter.ObjectTypes)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "domainDns"))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // The criteria don't apply to DNS objects
                    return null;
                }
            }
            // Domain roots get exactly the same setter as ordinary searches.
            return CreateFilterSetter(filter, resolvedLdapFilter, context);
        }
        protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
            CriteriaDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Exactly one setter is returned, regardless of the criteria.
            return new IDirectorySearchScopeFilterSetter[]
                {
                    CreateFilterSetter(filter, resolvedLdapFilter, context)
                };
        }

        private IDirectorySearchScopeFilterSetter CreateFilterSetter(CriteriaDirectorySearchScopeFilter filter,
            string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            return new CriteriaDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context,
                criterionConvert, valueRefResolver);
        }

        private class CriteriaDirectorySearchScopeFilterSetter : ConstantDirectorySearchScopeFilterSetter
        {
            private IPropertySearchCriterionConvert criterionConvert;
            private IPropertySearchCriterionValueReferenceResolver valueRefResolver;

            public CriteriaDirectorySearchScopeFilterSetter(CriteriaDirectorySearchScopeFilter filter,
                string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext,
                IPropertySearchCriterionConvert criterionConvert,
                IPropertySearchCriterionValueReferenceResolver valueRefResolver) :
                base(filter, additionalLdapFilter, createSearcherContext)
            {
                this.criterionConvert = criterionConvert;
                this.valueRefResolver = valueRefResolver;
            }

            protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
            {
                if (buildFilterContext == null)
                {
                    throw new ArgumentNullException("buildFilterContext");
                }
                
                HashSet<string> objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // With explicit types, unreadable ones are dropped. If none remain, for example
                // {user} with user unreadable, the result matches no objects instead of lifting
                // the type restriction.
                if (Filter.ObjectTypes.Length > 0)
                {
                    foreach (string objectType in Filter.ObjectTypes)
                    {
                        if (buildFilterContext.IsObjectTypeReadable(objectType))
                        {
                            objectTypes.Add(objectType);
                        }
                    }

                    if (objectTypes.Count == 0)
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }
                }
                else
                {
                    // Without explicit types, a null readable list leaves the set empty for the
                    // conversion. An empty readable list means nothing is readable and yields the
                    // no-object filter.
                    string[] readableObjectTypes = buildFilterContext.GetReadableObjectTypes();
                    if (readableObjectTypes != null)
                    {
                        if (readableObjectTypes.Length == 0)
                        {
                            return FilterBuilder.CreateNoObjectFilter();
                        }
                        objectTypes.UnionWith(readableObjectTypes);
                    }
                }

                // The set collapses case-insensitive duplicates, so {User, user} reaches the
                // converter as one type.
                SearchCriteriaFilterDto criteria = new SearchCriteriaFilterDto(
                    Filter.CriterionItems, Filter.LogicalOperator, objectTypes.ToArray());

                // CreateObjectTypeFilter is passed as a delegate so the converter builds per-type
                // parts with this context's rules.
                string criteriaLdapFilter = criterionConvert.ConvertToLdapFilter(
                    criteria, buildFilterContext.CreateObjectTypeFilter);

                // Value references are resolved after conversion, on the finished LDAP string.
                return valueRefResolver.Resolve(criteriaLdapFilter);
            }
        }
    }
}
