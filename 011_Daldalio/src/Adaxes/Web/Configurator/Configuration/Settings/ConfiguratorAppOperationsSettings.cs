/*
 * Operation settings for the configurator itself, which can wrap the settings of the configuration
 * it edits. Its own readable types, which always include reports, are checked first, and any other
 * type is then passed to the nested settings; mailbox storages are always allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;


namespace Daldalio.Adaxes.Web.Configurator.Configuration.Settings;

class ConfiguratorAppOperationsSettings : ConfiguratorBaseAppOperationsSettings
{
    private readonly IHostAppOperationsSettings nestedHostAppSettings;

    public ConfiguratorAppOperationsSettings(IHostAppOperationsSettings nestedHostAppSettings)
    {
        this.nestedHostAppSettings = nestedHostAppSettings;
        ReadableObjectTypes.Add("adm-Report");
    }

    public override bool IsObjectTypeReadable(string objectType)
    {
        if (ReadableObjectTypes.Contains(objectType))
        {
            return true;
        }

        // With no nested settings, or with nested common sign-in settings, every object type
        // counts as readable; otherwise the nested settings decide.
        return nestedHostAppSettings == null 
               || nestedHostAppSettings is CommonSignInAppOperationsSettings
               || nestedHostAppSettings.IsObjectTypeReadable(objectType);
    }

    public override string[] GetReadableObjectTypes()
    {
        if (nestedHostAppSettings != null)
        {
            // Nested and own types are merged case-insensitively, so "User" and "user" end up as
            // one entry.
            var set = new HashSet<string>(nestedHostAppSettings.GetReadableObjectTypes(),
                StringComparer.OrdinalIgnoreCase);
            foreach (var objectType in ReadableObjectTypes)
            {
                set.Add(objectType);
            }

            return set.ToArray();
        }

        return ReadableObjectTypes.ToArray();
    }

    public override bool IsMailboxStoragesAllowed()
    {
        return true;
    }
}
