/*
 * Converts the override flag and the optional password reset settings between the stored form and
 * ResetPasswordSettingsCustomizationDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public class ResetPasswordSettingsCustomization
        : SettingsOverride<ResetPasswordSettings, ResetPasswordSettingsCustomizationDto>
    {
        public override ResetPasswordSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // When OverrideDefaults is true and no value is stored, default ResetPasswordSettings
            // are sent. When it is false, null is sent unless a value exists.
            return new ResetPasswordSettingsCustomizationDto
            {
                OverrideDefaults = this.OverrideDefaults,
                CustomizedValue = GetCustomizedValue(this.OverrideDefaults)?.ToDto()
            };
        }

        public override void FromDto(ResetPasswordSettingsCustomizationDto dto)
        {
            this.OverrideDefaults = dto.OverrideDefaults;

            // A null DTO value leaves stored settings untouched. Otherwise they are filled in
            // place, after being created if needed.
            if (dto.CustomizedValue != null)
            {
                if (this.CustomizedValue == null)
                {
                    this.CustomizedValue = new ResetPasswordSettings();
                }
                this.CustomizedValue.FromDto(dto.CustomizedValue);
            }
        }
    }
}
