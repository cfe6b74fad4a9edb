/*
 * Converts the override flag and the optional restore object settings between the stored form and
 * RestoreObjectSettingsCustomizationDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public class RestoreObjectSettingsCustomization
        : SettingsOverride<RestoreObjectSettings, RestoreObjectSettingsCustomizationDto>
    {
        public override RestoreObjectSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // Unlike its sibling overrides, this one passes the conversion options to the
            // settings' ToDto. Overriding with nothing stored sends defaults, and not overriding
            // sends the stored value or null.
            return new RestoreObjectSettingsCustomizationDto
            {
                OverrideDefaults = OverrideDefaults,
                CustomizedValue = GetCustomizedValue(OverrideDefaults)?.ToDto(options)
            };
        }

        public override void FromDto(RestoreObjectSettingsCustomizationDto dto)
        {
            OverrideDefaults = dto.OverrideDefaults;

            // With a null DTO value the current settings stay as they are. Otherwise they are
            // updated in place, after being created if absent.
            if (dto.CustomizedValue != null)
            {
                if (CustomizedValue == null)
                {
                    CustomizedValue = new RestoreObjectSettings();
                }
                CustomizedValue.FromDto(dto.CustomizedValue);
            }
        }
    }
}
