/*
 * Converts the create-Exchange-mailbox dialog's settings override to and from its dto. ToDto sends
 * the override flag together with the dto of whatever GetCustomizedValue returns for that flag, or
 * null. FromDto sets the flag first and then loads a supplied value into the stored settings.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
	/// <summary>
	/// Settings for the Create Exchange Mailbox Dialog
	/// </summary>
	public class CreateExchangeMailboxSettingsCustomization : SettingsOverride<CreateExchangeMailboxSettings, CreateExchangeMailboxSettingsCustomizationDto>
	{
		/// <inheritdoc/>
		public override CreateExchangeMailboxSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return new CreateExchangeMailboxSettingsCustomizationDto
			{
				OverrideDefaults = OverrideDefaults,
				CustomizedValue = GetCustomizedValue(OverrideDefaults)?.ToDto()
			};
		}

		/// <inheritdoc/>
		public override void FromDto(CreateExchangeMailboxSettingsCustomizationDto dto)
		{
			OverrideDefaults = dto.OverrideDefaults;
			// If the dto has no value, the stored settings stay unchanged, so saving with the
			// override off does not discard them.
			if (dto.CustomizedValue != null)
			{
				// The stored settings are created here only if absent, so later FromDto calls
				// update the same object.
				CustomizedValue ??= new CreateExchangeMailboxSettings();
				CustomizedValue.FromDto(dto.CustomizedValue);
			}
		}
	}
}
