/*
 * Converts admin web interface settings to and from JSON for a configuration object. ToJson parses
 * optional parameters that pick which setting types to include, and whether to use built-in
 * defaults or the object's stored values. FromJson applies a posted forms-and-views section and
 * commits the object. Operations are always taken from the built-in configuration, even when
 * stored values are requested.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Management
{
    internal static class AdmcSettingsHelper
    {
        /// <summary>
        /// Only forms and views are backed by a stored attribute; GetSettings uses this map to
        /// decide which attributes to load.
        /// </summary>
        private static readonly Dictionary<AdmcSettingsTypes, string> typeMap
            = new Dictionary<AdmcSettingsTypes, string>
            {
                { AdmcSettingsTypes.FormsAndViews, "adm-WebUIManagementFormsViews" },
            };

        public static string ToJson(IAdmObject obj, string paramsJson)
        {
            // A null or empty parameter string means stored, not default, settings of every type.
            var jsonParams = paramsJson.IsNullOrEmpty() ? new AdmcSettingsJsonParams() :
                    ConfigObjectJsonParamsBase.FromJson<AdmcSettingsJsonParams>(paramsJson);

            var dto = jsonParams.Default ? GetDefaultSettings(jsonParams.Types) : GetSettings(obj, jsonParams.Types);
            return JsonSerializationHelper.Serialize(dto);
        }

        public static void FromJson(IAdmObject obj, string dataJson)
        {
            var dto = JsonSerializationHelper.Deserialize<AdmcSettingsDto>(dataJson);
            // Only FormsAndViews is applied: current settings are read from the non-pipelined
            // object, overwritten from the DTO, and written back through obj. SetInfo then
            // commits, even when the section is absent.
            if (dto.FormsAndViews != null)
            {
                FormsAndViewsSettings settings = WebInterfaceConfigHelper.GetFormsAndViews(obj.AsNonPipelined());
                settings.FromDto(dto.FormsAndViews);
                WebInterfaceConfigHelper.SetFormsAndViews(obj, settings);
            }
            obj.SetInfo();
        }

        private static bool NeedAddType(AdmcSettingsTypes? types, AdmcSettingsTypes type)
        {
            // Null types means every type is wanted; otherwise the type's flag must be set.
            return !types.HasValue || types.Value.HasFlag(type);
        }

        private static AdmcSettingsDto GetDefaultSettings(AdmcSettingsTypes? types)
        {
            WebInterfaceConfigurationDto config = null;
            var settings = new AdmcSettingsDto();

            if (NeedAddType(types, AdmcSettingsTypes.FormsAndViews))
            {
                config = CreateBuiltInConfig();
                settings.FormsAndViews = config.FormsAndViews;
            }

            if (NeedAddType(types, AdmcSettingsTypes.Operations))
            {
                // The built-in configuration is created at most once per call and shared by both
                // sections.
                config ??= CreateBuiltInConfig();
                settings.Operations = config.Operations;
            }

            return settings;
        }

        private static AdmcSettingsDto GetSettings(IAdmObject obj, AdmcSettingsTypes? types)
        {
            AdmcSettingsDto settings = new AdmcSettingsDto();

            // Loads only the mapped attributes that the requested flags select. For example,
            // asking for Operations alone selects none, so GetInfoEx is skipped.
            string[] typesToFetch = types == null ? typeMap.Values.ToArray() : typeMap.Where(p => types.Value.HasFlag(p.Key)).Select(kvp => kvp.Value).ToArray();
            if (!typesToFetch.IsNullOrEmpty())
            {
                obj.GetInfoEx((object)typesToFetch, 0);
            }

            if (NeedAddType(types, AdmcSettingsTypes.FormsAndViews))
            {
                // A null result from GetFormsAndViews leaves the section null.
                settings.FormsAndViews = WebInterfaceConfigHelper.GetFormsAndViews(obj)?.ToDto();
            }

            if (NeedAddType(types, AdmcSettingsTypes.Operations))
            {
                settings.Operations = GetDefaultSettings(AdmcSettingsTypes.Operations).Operations;
            }

            return settings;
        }

        private static WebInterfaceConfigurationDto CreateBuiltInConfig()
        {
            var configCreator = new AdminWebInterfaceConfigurationCreator();
            return configCreator.CreateConfigDto() as WebInterfaceConfigurationDto;
        }
    }
}
