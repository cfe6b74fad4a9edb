/*
 * Maps the override flag and the optional operation result view settings to and from their DTO
 * through SettingsOverride.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public class OperationResultViewSettingsCustomization
        : SettingsOverride<OperationResultViewSettings, OperationResultViewSettingsCustomizationDto>
    {
        public override OperationResultViewSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // When OverrideDefaults is true, a missing value becomes fresh default settings. When
            // it is false, a stored value is still sent, and otherwise the DTO gets null.
            return new OperationResultViewSettingsCustomizationDto
            {
                OverrideDefaults = this.OverrideDefaults,
                CustomizedValue = GetCustomizedValue(this.OverrideDefaults)?.ToDto()
            };
        }

        public override void FromDto(OperationResultViewSettingsCustomizationDto dto)
        {
            this.OverrideDefaults = dto.OverrideDefaults;

            // A null DTO value keeps the current settings. Otherwise the existing settings are
            // updated in place, or created first if absent.
            if (dto.CustomizedValue != null)
            {
                if (this.CustomizedValue == null)
                {
                    this.CustomizedValue = new OperationResultViewSettings();
                }
                this.CustomizedValue.FromDto(dto.CustomizedValue);
            }
        }
    }
}
