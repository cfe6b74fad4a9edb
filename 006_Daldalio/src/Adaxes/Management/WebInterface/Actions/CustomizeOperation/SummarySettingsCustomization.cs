/*
 * Converts the override flag and the optional summary settings between the stored form and
 * SummarySettingsCustomizationDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
    public class SummarySettingsCustomization
        : SettingsOverride<SummarySettings, SummarySettingsCustomizationDto>
    {
        public override SummarySettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // Overriding with nothing stored yields default SummarySettings in the DTO. Without
            // overriding, the stored value or null is sent.
            return new SummarySettingsCustomizationDto
            {
                OverrideDefaults = this.OverrideDefaults,
                CustomizedValue = GetCustomizedValue(this.OverrideDefaults)?.ToDto()
            };
        }

        public override void FromDto(SummarySettingsCustomizationDto dto)
        {
            this.OverrideDefaults = dto.OverrideDefaults;

            // A null DTO value keeps the existing settings. Otherwise they are updated in place,
            // after being created if missing.
            if (dto.CustomizedValue != null)
            {
                if (this.CustomizedValue == null)
                {
                    this.CustomizedValue = new SummarySettings();
                }
                this.CustomizedValue.FromDto(dto.CustomizedValue);
            }
        }
    }
}
