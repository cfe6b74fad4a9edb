/*
 * Converts the change-password dialog's settings override to and from its dto. ToDto copies the
 * override flag and converts only what GetCustomizedValue returns for that flag, giving a null
 * value when that returns null. FromDto copies the flag back and loads any supplied value into the
 * stored one.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
	/// <summary>
	/// Settings for the Change Password Dialog
	/// </summary>
	public class ChangePasswordSettingsCustomization : SettingsOverride<ChangePasswordSettings, ChangePasswordSettingsCustomizationDto>
	{
		/// <inheritdoc/>
		public override ChangePasswordSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return new ChangePasswordSettingsCustomizationDto
			{
				OverrideDefaults = OverrideDefaults,
				CustomizedValue = GetCustomizedValue(OverrideDefaults)?.ToDto()
			};
		}

		/// <inheritdoc/>
		public override void FromDto(ChangePasswordSettingsCustomizationDto dto)
		{
			OverrideDefaults = dto.OverrideDefaults;
			// A null value in the dto leaves the stored CustomizedValue as it is, so turning the
			// override off keeps earlier settings.
			if (dto.CustomizedValue != null)
			{
				// The stored instance is filled in place; a new one is made only when none exists
				// yet.
				CustomizedValue ??= new ChangePasswordSettings();
				CustomizedValue.FromDto(dto.CustomizedValue);
			}
		}
	}
}
