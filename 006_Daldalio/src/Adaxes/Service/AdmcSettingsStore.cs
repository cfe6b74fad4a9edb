/*
 * Reads and writes the settings as JSON on a configuration object, which is reached by casting the
 * Admc member of the "ClientAppsContainer" binding. A read builds a parameter object holding an
 * optional types filter and a default flag, passes its JSON to the object's ToJson, and
 * deserializes the reply into AdmcSettingsDto. A write serializes the DTO and hands it to
 * FromJson. Every call binds again, so nothing is cached between calls.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Service
{
    internal class AdmcSettingsStore : SettingsStoreBase<AdmcSettingsDto>, IAdmcSettingsStore
    {
        public AdmcSettingsStore(ClientContext clientContext) : base(clientContext)
        {
        }

        public override AdmcSettingsDto Get()
        {
            return Get(null);
        }

        public override void Set(AdmcSettingsDto value)
        {
            var admcConfigObject = GetAdmcConfiguration();

            var resultJson = JsonSerializationHelper.Serialize(value);
            // Writes send null in place of the parameter JSON, so the serialized DTO is the only
            // input to FromJson.
            admcConfigObject.FromJson(null, resultJson);
        }

        public AdmcSettingsDto Get(AdmcSettingsTypes? types)
        {
            return GetSettings(types);
        }

        public AdmcSettingsDto GetDefault(AdmcSettingsTypes? types)
        {
            // The only difference from Get is the true Default flag sent in the request
            // parameters.
            return GetSettings(types, true);
        }

        private AdmcSettingsDto GetSettings(AdmcSettingsTypes? types, bool defaultSettings = false)
        {
            var jsonParams = new AdmcSettingsJsonParams
            {
                Types = types,
                Default = defaultSettings
            };

            var passwordValidationPolicyJson = GetAdmcConfiguration().ToJson(jsonParams.ToJson());

            return JsonSerializationHelper.Deserialize<AdmcSettingsDto>(passwordValidationPolicyJson);
        }

        private IAdmConfigObjectJson GetAdmcConfiguration()
        {
            // If the bound container or its Admc member does not implement the cast interface, the
            // direct casts throw InvalidCastException.
            return (IAdmConfigObjectJson)((IAdmClientAppContainer)BindToObject("ClientAppsContainer")).Admc;
        }
    }
}
