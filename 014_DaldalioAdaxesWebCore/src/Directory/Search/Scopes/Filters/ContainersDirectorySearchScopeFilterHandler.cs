/*
 * Turns a containers include-only filter into filter setters. With IncludeOUOnly set, it yields a
 * single organizationalUnit setter and no domainDNS setter. Otherwise the mode picks one or two
 * setters built from the context's container object types. domainDns is removed from that set,
 * because domain roots are handled by the separate domainDNS setter. Each setter keeps only object
 * types the build context reports as readable.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class ContainersDirectorySearchScopeFilterHandler : 
        DirectorySearchScopeFilterHandler<ContainersDirectorySearchScopeFilter>
    {
        protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
            ContainersDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            
            // IncludeOUOnly takes precedence; IncludeContainersMode is then ignored.
            if (filter.IncludeOUOnly)
            {
                return new IDirectorySearchScopeFilterSetter[]
                    {
                        new ObjectTypeDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context,
                            new string[] { "organizationalUnit" })
                    };
            }

            List<IDirectorySearchScopeFilterSetter> setters = new List<IDirectorySearchScopeFilterSetter>(2);
            switch (filter.IncludeContainersMode)
            {
                // Default keeps every container type except domainDns, with container included.
                case IncludeContainersMode.Default:
                    setters.Add(new ContainerObjectTypesDirectorySearchScopeFilterSetter(
                        filter, resolvedLdapFilter, context, false));
                    break;
                // Exclude also drops the container type.
                case IncludeContainersMode.Exclude:
                    setters.Add(new ContainerObjectTypesDirectorySearchScopeFilterSetter(
                        filter, resolvedLdapFilter, context, true));
                    break;
                // IncludeAtEnd puts everything except container in the first setter and container
                // alone in the second, so container objects come from the later searcher in the
                // aggregate.
                case IncludeContainersMode.IncludeAtEnd:
                    setters.Add(new ContainerObjectTypesDirectorySearchScopeFilterSetter(
                        filter, resolvedLdapFilter, context, true));
                    setters.Add(new ObjectTypeDirectorySearchScopeFilterSetter(
                        filter, resolvedLdapFilter, context, new string[]{ "container" }));
                    break;
                default:
                    // Any other mode value fails the whole build.
                    throw new NotSupportedException();
            }
            return setters.ToArray();
        }
        protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
            ContainersDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            
            if (filter.IncludeOUOnly)
            {
                // OU doesn't contain domainDNS, therefore nothing should be read.
                return null;
            }
            else
            {
                // Domain roots are checked against the resolved filter alone, with no object-type
                // part.
                return new DummyDirectorySearcherFilterSetter(resolvedLdapFilter);
            }
        }
        
        /// <summary>
        /// Drops types the context can't read before asking the context to build the type filter;
        /// an empty remainder is passed on as an empty list.
        /// </summary>
        private static string BuildObjectTypesFilter(ICollection<string> objectTypes,
            IBuildLdapFilterContext context)
        {
            List<string> readableObjectTypes = new List<string>();
            foreach (string objectType in objectTypes)
            {
                if (context.IsObjectTypeReadable(objectType))
                {
                    readableObjectTypes.Add(objectType);
                }
            }

            return context.CreateObjectTypesFilter(readableObjectTypes);
        }
        
        /// <summary>
        /// Setter for a fixed list of type names, used here for organizationalUnit and container.
        /// </summary>
        private class ObjectTypeDirectorySearchScopeFilterSetter: ConstantDirectorySearchScopeFilterSetter
        {
            private string[] objectTypes;

            public ObjectTypeDirectorySearchScopeFilterSetter(ContainersDirectorySearchScopeFilter filter,
                string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext,
                string[] objectTypes) :
                base(filter, additionalLdapFilter, createSearcherContext)
            {
                this.objectTypes = objectTypes;
            }

            protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
            {
                return BuildObjectTypesFilter(objectTypes, buildFilterContext);
            }
        }
        /// <summary>
        /// Setter whose type list is taken from the build context each time the filter is built.
        /// </summary>
        private class ContainerObjectTypesDirectorySearchScopeFilterSetter: ConstantDirectorySearchScopeFilterSetter
        {
            private bool excludeContainers;

            public ContainerObjectTypesDirectorySearchScopeFilterSetter(ContainersDirectorySearchScopeFilter filter,
                string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext,
                bool excludeContainers) :
                base(filter, additionalLdapFilter, createSearcherContext)
            {
                this.excludeContainers = excludeContainers;
            }

            protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
            {
                if (buildFilterContext == null)
                {
                    throw new ArgumentNullException("buildFilterContext");
                }
                
                // Case-insensitive so that removing "domainDns" matches whatever casing the
                // context returns.
                HashSet<string> containerObjectTypes = new HashSet<string>(
                    buildFilterContext.GetContainerObjectTypes(), StringComparer.OrdinalIgnoreCase);
                containerObjectTypes.Remove("domainDns");

                if (excludeContainers)
                {
                    // Example: context types {organizationalUnit, container, domainDNS} give
                    // {organizationalUnit, container} without exclusion, and {organizationalUnit}
                    // with it.
                    containerObjectTypes.Remove("container");
                }

                return BuildObjectTypesFilter(containerObjectTypes, buildFilterContext);
            }
        }
    }
}
