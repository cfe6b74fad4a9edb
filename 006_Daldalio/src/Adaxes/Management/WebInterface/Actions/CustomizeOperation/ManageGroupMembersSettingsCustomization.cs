/*
 * Adapts group member management settings overrides to and from their DTO. Unlike the other
 * overrides here, export passes the conversion options on to the settings. Import copies
 * OverrideDefaults and fills or creates the settings object only when the DTO supplies one.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;

public class ManageGroupMembersSettingsCustomization : SettingsOverride<ManageGroupMembersSettings, ManageGroupMembersSettingsCustomizationDto> {
	public override ManageGroupMembersSettingsCustomizationDto ToDto(WebInterfaceConvertToDtoOptions options) {
		return new ManageGroupMembersSettingsCustomizationDto {
			OverrideDefaults = OverrideDefaults,
			CustomizedValue  = GetCustomizedValue(OverrideDefaults)?.ToDto(options)
		};
	}

	public override void FromDto(ManageGroupMembersSettingsCustomizationDto dto) {
		OverrideDefaults = dto.OverrideDefaults;
		// A null CustomizedValue in the DTO keeps the settings already stored.
		if (dto.CustomizedValue != null)
			(CustomizedValue ??= new ManageGroupMembersSettings()).FromDto(dto.CustomizedValue);
	}
}
