/*
 * Provides the configurator's directory-browsing helpers. It narrows search criteria to a set of
 * allowed object types, reports which object types count as containers, and returns fixed answers
 * for top-level objects and object-path display. When the caller passes no type list, the allowed
 * types come from the host application settings. The container types combine a built-in set with
 * every type marked as a container in the active configuration's browsing filter.
 */
namespace Daldalio.Adaxes.Web.Configurator.Configuration
{
    using System.Collections.Generic;

    using Daldalio.Adaxes.Directory.Criteria;
    using Web.Common.Configuration;
    using Web.Core.AdaxesConfiguration.WebInterface;
    using Web.Core.Common.Settings;

    using Models.WebApp.WebInterfaceConfiguration.Common;
    using Web.Core.Utils;
    using Web.Core.Utils.DI;
    using IConfigurationUtils = Daldalio.Adaxes.Web.Core.Utils.IConfigurationUtils;

    /// <summary>
    /// Configuration utils
    /// </summary>
    [ServiceRegistration(typeof(IConfigurationUtils))]
    public class ConfigurationUtils : IConfigurationUtils
    {
        private readonly WebInterfaceConfigurationBase activeConfiguration;
        private readonly IHostAppOperationsSettings hostAppSettings;

        public ConfigurationUtils(
            WebInterfaceConfigurationBase activeConfiguration,
            IHostAppOperationsSettings hostAppSettings)
        {
            this.activeConfiguration = activeConfiguration;
            this.hostAppSettings = hostAppSettings;
        }

        /// <summary>
        /// Gets the top level objects in directory.
        /// </summary>
        /// <returns></returns>
        public DirectoryRootDto[]? GetTopLevelObjects()
        {
            //there is no root objects in configurator
            return null;
        }

        /// <summary>
        /// If the caller passes null, the allowed types are taken from the host settings. If those
        /// are also null, the criteria are returned unchanged. Otherwise a new types-only criteria
        /// is AND-merged with the input. For example, allowedTypes ["user","group"] gives (type is
        /// user or group, as AddTypes builds it) AND the original criteria.
        /// </summary>
        public Criteria ApplyCommonBrowsingCriteria(Criteria criteria, string[]? allowedTypes)
        {
            if (allowedTypes == null)
            {
                allowedTypes = this.hostAppSettings.GetReadableObjectTypes();
            }

            if (allowedTypes != null)
            {
                //Applies allowed types
                Criteria newCriteria = new Criteria().AddTypes(allowedTypes);
                return newCriteria.MergeWith(criteria, LogicalOperator.And);
            }

            //Common criterias applies in runtime
            return criteria;
        }

        public HashSet<string> GetContainerObjectTypes()
        {
            // The set ignores case, so a browsing-filter type such as "OrganizationalUnit" does
            // not add a duplicate of the built-in "organizationalUnit".
            var containerObjTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "domainDns",
                "container",
                "builtinDomain",
                "organizationalUnit",
            };

            // This is a direct cast, so it throws InvalidCastException if the injected
            // configuration is not a ConfiguratorConfiguration. If the nested configuration is not
            // a WebInterfaceConfiguration, only the four built-in types are returned.
            var activeConfProfile = (ConfiguratorConfiguration)this.activeConfiguration;
            if (activeConfProfile.NestedConfiguration is WebInterfaceConfiguration configuration)
            {
                foreach (var objT in configuration.BrowsingFilter.ObjectTypes)
                {
                    if (objT.IsContainer)
                    {
                        containerObjTypes.Add(objT.ObjectType);
                    }
                }
            }

            return containerObjTypes;
        }

        public bool DisplayObjectPathEnabled()
        {
            return true;
        }
    }
}
