/*
 * Converts the convert-mailbox dialog's settings override to and from its dto. ToDto passes the
 * override flag and converts whatever GetCustomizedValue yields for it, or null. FromDto restores
 * the flag and merges a supplied value into the stored settings.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
	/// <summary>
	/// Settings for the Convert Mailbox Dialog
	/// </summary>
	public class ConvertMailboxSettingsCustomization : SettingsOverride<ConvertMailboxSettings, ConvertMailboxSettingsCustomizationDto>
	{
		/// <inheritdoc/>
		public override ConvertMailboxSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return new ConvertMailboxSettingsCustomizationDto
			{
				OverrideDefaults = OverrideDefaults,
				CustomizedValue = GetCustomizedValue(OverrideDefaults)?.ToDto()
			};
		}

		/// <inheritdoc/>
		public override void FromDto(ConvertMailboxSettingsCustomizationDto dto)
		{
			OverrideDefaults = dto.OverrideDefaults;
			// With no value in the dto, the stored settings are kept rather than cleared, so only
			// the flag changes.
			if (dto.CustomizedValue != null)
			{
				// A new settings object is created only when none is stored yet; otherwise the
				// existing one is filled.
				CustomizedValue ??= new ConvertMailboxSettings();
				CustomizedValue.FromDto(dto.CustomizedValue);
			}
		}
	}
}
