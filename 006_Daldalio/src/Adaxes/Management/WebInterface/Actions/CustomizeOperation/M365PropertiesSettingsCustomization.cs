/*
 * Adapts Microsoft 365 property settings overrides to and from their DTO. Export includes the
 * settings only when GetCustomizedValue yields them for the OverrideDefaults flag. Import always
 * copies the flag and fills the existing settings object, or a new one.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Management.WebInterface.Microsoft365;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class M365PropertiesSettingsCustomization : SettingsOverride<M365PropertiesSettings, M365PropertiesSettingsCustomizationDto> {
	public override M365PropertiesSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		return new M365PropertiesSettingsCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedValue  = GetCustomizedValue(OverrideDefaults)?.ToDto()
		};
	}

	public override void FromDto(M365PropertiesSettingsCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		// A DTO with no settings leaves the stored CustomizedValue unchanged rather than clearing
		// it.
		if (dto.CustomizedValue != null)
			(CustomizedValue ??= new M365PropertiesSettings()).FromDto(dto.CustomizedValue);
	}
}
