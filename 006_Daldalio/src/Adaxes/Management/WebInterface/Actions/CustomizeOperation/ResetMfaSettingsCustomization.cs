/*
 * Converts the override flag and the optional MFA reset settings between the stored form and
 * ResetMfaSettingsCustomizationDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public class ResetMfaSettingsCustomization
        : SettingsOverride<ResetMfaSettings, ResetMfaSettingsCustomizationDto>
    {
        public override ResetMfaSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // Overriding with nothing stored sends new default settings. Not overriding sends a
            // stored value if one exists, else null.
            return new ResetMfaSettingsCustomizationDto
            {
                OverrideDefaults = this.OverrideDefaults,
                CustomizedValue = GetCustomizedValue(this.OverrideDefaults)?.ToDto()
            };
        }

        public override void FromDto(ResetMfaSettingsCustomizationDto dto)
        {
            this.OverrideDefaults = dto.OverrideDefaults;

            // Settings are replaced only when the DTO carries them. Existing settings are updated
            // in place rather than swapped for a new object.
            if (dto.CustomizedValue != null)
            {
                if (this.CustomizedValue == null)
                {
                    this.CustomizedValue = new ResetMfaSettings();
                }
                this.CustomizedValue.FromDto(dto.CustomizedValue);
            }
        }
    }
}
