/*
 * Extends the base searcher context with application configuration. The handler and utility
 * dependencies go to BaseCreateDirectorySearcherContext, while the two configuration dependencies
 * back the overrides. GetAppSpecificADExtraFilter reads the common browsing filter and caches it.
 * CreateBuildFilterContext builds a BuildLdapFilterContext from the readable object types
 * (optionally with "container" added), the configured container types and a flag that skips the
 * configuration extra filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Core.ValidationLoader;
using Daldalio.Adaxes.Web.Core.ValidationLoader.Infrastructure;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    [ServiceRegistration(typeof(ICreateDirectorySearcherContext))]
    public class CreateDirectorySearcherContext : BaseCreateDirectorySearcherContext
    {
        private IConfigurationUtils configurationUtils;
        private IConfigurationRestrictor configurationRestrictor;
        /// <summary>
        /// Cache for GetAppSpecificADExtraFilter; it starts null and is filled on first use.
        /// </summary>
        private string appSpecificADExtraFilter;

        public CreateDirectorySearcherContext(
            IEnumerable<IDirectorySearchScopeHandler> createSearcherHandlers,
            IEnumerable<IDirectorySearchScopeFilterHandler> filterHandlers,
            IDirectoryObjectProvider directoryObjectProvider,
            IManagedDomainsUtils managedDomainsUtils,
            IDirectoryObjectKeyResolver directoryObjectKeyResolver,
            IValueReferenceUtils valueReferenceUtils,
            IConfigurationUtils configurationUtils,
            IConfigurationRestrictor configurationRestrictor)
            : base(
                createSearcherHandlers,
                filterHandlers,
                directoryObjectProvider,
                managedDomainsUtils,
                directoryObjectKeyResolver,
                valueReferenceUtils)
        {
            // The base-class dependencies are passed on first, and only the two configuration
            // dependencies are checked here.
            if (configurationUtils == null)
                throw new ArgumentNullException("configurationUtils");

            if(configurationRestrictor == null)
                throw new ArgumentNullException("configurationRestrictor");

            this.configurationUtils = configurationUtils;
            this.configurationRestrictor = configurationRestrictor;
        }

        public override string GetAppSpecificADExtraFilter()
        {
            // Because the test is IsNullOrEmpty, an empty filter from configuration is not kept
            // and is requested again on every call.
            if (string.IsNullOrEmpty(appSpecificADExtraFilter))
            {
                appSpecificADExtraFilter = configurationUtils.GetCommonBrowsingFilter();
            }

            return appSpecificADExtraFilter;
        }

        public override IBuildLdapFilterContext CreateBuildFilterContext(CreateBuildLdapFilterContextOptions options)
        {
            // Options is a flags value, so each option is tested with a bitwise AND.
            bool withContainers = (options & CreateBuildLdapFilterContextOptions.WithContainers) != 0;
            
            string[] validObjectTypes = configurationRestrictor.GetReadableObjectTypes();
            // Appends "container" when containers are requested but the restrictor does not report
            // them readable. Example: readable {user, group} with WithContainers set becomes
            // {user, group, container}. Without the flag, the array is used as returned.
            if (withContainers 
                && !configurationRestrictor.IsObjectTypeReadable("container"))
            {
                var newValidObjectTypes = new string[validObjectTypes.Length + 1];
                validObjectTypes.CopyTo(newValidObjectTypes, 0);
                newValidObjectTypes[newValidObjectTypes.Length - 1] = "container";
                validObjectTypes = newValidObjectTypes;
            }

            HashSet<string> containerTypes = configurationUtils.GetContainerObjectTypes();

            // The container type set is copied to an array, and the last argument is true only
            // when SkipConfigurationExtraFilter is set.
            return new BuildLdapFilterContext(
                validObjectTypes,
                containerTypes.ToArray(),
                (options & CreateBuildLdapFilterContextOptions.SkipConfigurationExtraFilter) != 0);
        }
    }
}
