/*
 * Builds the operation settings for a common sign-in configuration: it allows the sign-in username
 * properties and lets users, groups, computers, organizational units, containers and domains be
 * read.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.Configurator.Configuration.Settings;

class CommonSignInAppOperationsSettings : ConfiguratorBaseAppOperationsSettings
{
    public CommonSignInAppOperationsSettings(CommonSignInConfiguration configuration)
    {
        // Username properties are added only when they are set.
        if (configuration.SignInUsernameSettings.UsernameProperties.IsNullOrEmpty() == false)
        {
            AllowedProperties.Add(configuration.SignInUsernameSettings.UsernameProperties);
        }

        ReadableObjectTypes.UnionWith(new[]
        {
            "user",
            "group",
            "computer",
            "organizationalUnit",
            "container",
            "domainDns"
        });
    }
}
