/*
 * Adapts a custom message override to and from its DTO. The customized text is exported only when
 * GetCustomizedValue returns one for the current OverrideDefaults flag. On import, an existing
 * text object is filled in place.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class CustomMessageCustomization : SettingsOverride<ConfigurableText, CustomMessageCustomizationDto> {
	public override CustomMessageCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		return new CustomMessageCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedValue  = GetCustomizedValue(OverrideDefaults)?.ToDto()
		};
	}

	public override void FromDto(CustomMessageCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		// A DTO without a customized value leaves the current CustomizedValue as it was; only
		// OverrideDefaults changes.
		if (dto.CustomizedValue != null)
			(CustomizedValue ??= new ConfigurableText()).FromDto(dto.CustomizedValue);
	}
}
