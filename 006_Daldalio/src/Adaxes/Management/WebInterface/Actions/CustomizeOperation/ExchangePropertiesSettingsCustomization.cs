/*
 * Adapts Exchange property settings overrides between the model and their DTO. Export needs a
 * recipient type, so only the ToDto overload that takes an ExchangePropertiesRecipientType
 * produces a result. Import copies the flag and fills or creates the settings object.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Management.WebInterface.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class ExchangePropertiesSettingsCustomization : SettingsOverride<ExchangePropertiesSettings, ExchangePropertiesSettingsCustomizationDto> {
	public override ExchangePropertiesSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		// The inherited options-based conversion has no recipient type to pass to
		// ExchangePropertiesSettings.ToDto, so calling it always throws.
		throw new NotSupportedException();
	}

	public override void FromDto(ExchangePropertiesSettingsCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		// When the DTO carries no settings, the previously stored CustomizedValue is kept.
		if (dto.CustomizedValue != null)
			(CustomizedValue ??= new ExchangePropertiesSettings()).FromDto(dto.CustomizedValue);
	}


	/// <summary>
	/// Sends the recipient type on to the settings conversion, which shapes the exported Exchange
	/// properties.
	/// </summary>
	public ExchangePropertiesSettingsCustomizationDto ToDto(ExchangePropertiesRecipientType recipientType) {
		return new ExchangePropertiesSettingsCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedValue  = GetCustomizedValue(OverrideDefaults)?.ToDto(recipientType)
		};
	}
}
