using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using System;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation
{
	/// <summary>
	/// Settings for the Custom Command Dialog
	/// </summary>
	public class CustomCommandSettingsCustomization : SettingsOverride<CustomCommandSettings, CustomCommandSettingsOverrideCustomizationDto>
	{
		/// <inheritdoc/>
		public override CustomCommandSettingsOverrideCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options)
		{
			// Conversion needs the custom command's info, so callers must use the ToDto overload
			// that takes IAdmCustomCommandInfo.
			throw new NotSupportedException();
		}

		/// <inheritdoc/>
		public override void FromDto(CustomCommandSettingsOverrideCustomizationDto dto)
		{
			// Loading also needs the command's info; use the FromDto overload that takes
			// IAdmCustomCommandInfo.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Converts the settings to their dto for the given custom command.
		/// </summary>
		public CustomCommandSettingsOverrideCustomizationDto ToDto(IAdmCustomCommandInfo commandInfo)
		{
			return new CustomCommandSettingsOverrideCustomizationDto
			{
				OverrideDefaults = OverrideDefaults,
				CustomizedValue = GetCustomizedValue(OverrideDefaults)?.ToDto(commandInfo)
			};
		}

		/// <summary>
		/// Initializes settings from their dto for the given custom command.
		/// </summary>
		public void FromDto(CustomCommandSettingsOverrideCustomizationDto dto, IAdmCustomCommandInfo commandInfo)
		{
			OverrideDefaults = dto.OverrideDefaults;
			if (dto.CustomizedValue != null)
			{
				// An existing value is updated in place using the command info; a null dto value
				// leaves it unchanged.
				CustomizedValue ??= new CustomCommandSettings();
				CustomizedValue.FromDto(dto.CustomizedValue, commandInfo);
			}
		}
	}
}
