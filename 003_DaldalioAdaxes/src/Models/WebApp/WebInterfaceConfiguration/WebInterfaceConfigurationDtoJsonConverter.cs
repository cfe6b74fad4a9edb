using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

/// <summary>
/// Converts JSON that represents a configuration to the appropriate instances.
/// </summary>
public class WebInterfaceConfigurationDtoJsonConverter : AbstractClassConverter<WebInterfaceConfigurationDtoBase, WebInterfaceConfigurationType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type? TryDetermineType(WebInterfaceConfigurationType typeId)
    {
        switch (typeId)
        {
            case WebInterfaceConfigurationType.CommonSignIn:
                return typeof(CommonSignInConfigurationDto);
            case WebInterfaceConfigurationType.WebInterface:
                return typeof(WebInterfaceConfigurationDto);
        }

        // Returning null makes DetermineType throw a JsonException that includes the value and its
        // position.
        return null; // unknown type
    }

}
