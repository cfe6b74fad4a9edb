/*
 * View section of the ChildObjects kind, adding an indirect-children switch, criteria settings and
 * column customization to the shared section fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class ChildObjectsSectionDto : DirectoryObjectViewSectionDtoBase
{
	public override SectionType Type => SectionType.ChildObjects;

	public bool ShowIndirectChildrenEnabled { get; set; }

	public CriteriaSettingsDto CriteriaSettings { get; set; }

	public ColumnsCustomizationDto ColumnsSettings { get; set; }
}
