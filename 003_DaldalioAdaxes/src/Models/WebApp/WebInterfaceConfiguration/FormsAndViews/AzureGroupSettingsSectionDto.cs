/*
 * View section of the AzureGroupSettings kind, with an editable flag and an array of Azure group
 * settings entries.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class AzureGroupSettingsSectionDto : DirectoryObjectViewSectionDtoBase
{
	public override SectionType Type => SectionType.AzureGroupSettings;

	public bool Editable { get; set; }

	public AzureGroupSettingsDto[] GroupSettings { get; set; }
}
