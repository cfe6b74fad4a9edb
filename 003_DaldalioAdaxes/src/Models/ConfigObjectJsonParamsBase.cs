/*
 * Base for JSON configuration parameter types; the JsonDerivedType attributes register three
 * subclasses with System.Text.Json, and both conversions go through JsonSerializationHelper.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models;

[JsonDerivedType(typeof(WebInterfaceConfigJsonParams))]
[JsonDerivedType(typeof(WebInterfaceConfigContainerJsonParams))]
[JsonDerivedType(typeof(AdmcSettingsJsonParams))]
public abstract class ConfigObjectJsonParamsBase
{
    public string ToJson()
    {
        return JsonSerializationHelper.Serialize(this);
    }

    /// <summary>
    /// Static and generic, so the caller names the target type, concrete subclass or base.
    /// </summary>
    public static T FromJson<T>(string paramsJson)
    {
        return JsonSerializationHelper.Deserialize<T>(paramsJson);
    }
}
