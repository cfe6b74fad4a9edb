/*
 * Adapts operation reason view overrides to and from their DTO. Export pairs OverrideDefaults with
 * the value GetCustomizedValue returns for it, converted when not null. Import copies the flag and
 * fills the existing settings object, or a new one.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class OperationReasonViewSettingsCustomization : SettingsOverride<OperationReasonViewSettings, OperationReasonViewSettingsCustomizationDto> {
	public override OperationReasonViewSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		return new OperationReasonViewSettingsCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedValue  = GetCustomizedValue(OverrideDefaults)?.ToDto()
		};
	}

	public override void FromDto(OperationReasonViewSettingsCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		// A DTO without settings leaves the stored CustomizedValue in place.
		if (dto.CustomizedValue != null)
			(CustomizedValue ??= new OperationReasonViewSettings()).FromDto(dto.CustomizedValue);
	}
}
