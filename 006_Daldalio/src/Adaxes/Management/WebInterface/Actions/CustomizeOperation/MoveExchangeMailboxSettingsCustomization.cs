/*
 * Adapts mailbox move settings overrides to and from their DTO. Export wraps the OverrideDefaults
 * flag with any value GetCustomizedValue returns for it. Import copies the flag and fills the
 * current settings object, creating one only when none exists.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Management.WebInterface.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class MoveExchangeMailboxSettingsCustomization : SettingsOverride<MoveExchangeMailboxSettings, MoveExchangeMailboxSettingsCustomizationDto> {
	public override MoveExchangeMailboxSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		return new MoveExchangeMailboxSettingsCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedValue  = GetCustomizedValue(OverrideDefaults)?.ToDto()
		};
	}

	public override void FromDto(MoveExchangeMailboxSettingsCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		// Without settings in the DTO, only the flag changes and any stored settings remain.
		if (dto.CustomizedValue != null)
			(CustomizedValue ??= new MoveExchangeMailboxSettings()).FromDto(dto.CustomizedValue);
	}
}
