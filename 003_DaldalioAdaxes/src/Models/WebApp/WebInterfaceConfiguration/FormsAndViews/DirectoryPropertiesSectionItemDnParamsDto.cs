/*
 * Parameter set for a DirectoryObject property item: root containers with a switch to enable them,
 * criteria settings and column settings. The ManagedBy parameter set derives from this class and
 * keeps all of these fields.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemDnParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.DirectoryObject;

	public bool RootContainersEnabled { get; set; }

	public DirectoryRootDto[] RootContainers { get; set; }

	public CriteriaSettingsDto CriteriaSettings { get; set; }

	public ColumnsCustomizationDto ColumnsSettings { get; set; }
}
