/*
 * Decides which directory object types may be read for a Configurator configuration. When a nested
 * configuration's restrictor is supplied, it defers to that restrictor; otherwise it falls back to
 * a fixed list of eight object classes. Report generation is allowed for every report id.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Restrictors
{
    /// <summary>
    /// Special type of <see cref="ConfigurationRestrictor"/> that adds special restrictions for Configurator  
    /// </summary>
    internal class ConfiguratorConfigurationRestrictor : ConfigurationRestrictor
    {
        /// <summary>
        /// May be null when the Configurator configuration has no nested configuration; both lookup
        /// methods then answer from the default list.
        /// </summary>
        private readonly IConfigurationRestrictor nestedConfigurationRestrictor;

        public ConfiguratorConfigurationRestrictor(IConfigurationRestrictor nestedConfigurationRestrictor)
        {
            this.nestedConfigurationRestrictor = nestedConfigurationRestrictor;
        }

        /// <inheritdoc />
        public override bool IsObjectTypeReadable(string objectType)
        {
            // A nested sign-in restrictor is not consulted here, so for it the answer comes from
            // the default list. Any other nested restrictor decides alone, and the default list is
            // not checked.
            if (nestedConfigurationRestrictor != null && nestedConfigurationRestrictor is not CommonSignInConfigurationRestrictor)
            {
                return nestedConfigurationRestrictor.IsObjectTypeReadable(objectType);
            }

            // The match ignores case, so "OrganizationalUnit" and "organizationalunit" both match
            // "organizationalUnit".
            return Array.Exists(
                defaultReadableObjectClasses,
                defaultObjectType => defaultObjectType.Equals(objectType, StringComparison.OrdinalIgnoreCase));
        }

        /// <inheritdoc />
        public override string[] GetReadableObjectTypes()
        {
            // Unlike the readability check above, any non-null nested restrictor supplies the
            // list, including a sign-in one.
            if (nestedConfigurationRestrictor != null)
            {
                return nestedConfigurationRestrictor.GetReadableObjectTypes();
            }

            // The static array itself is returned, so every caller gets the same array instance.
            return defaultReadableObjectClasses;
        }

        /// <inheritdoc />
        public override bool IsReportGenerationAllowed(Guid reportId)
        {
            return true;
        }

        private static readonly string[] defaultReadableObjectClasses =
        [
            "user",
            "group",
            "contact",
            "computer",
            "container",
            "domainDns",
            "organizationalUnit",
            "adm-BusinessUnit",
        ];
    }
}
