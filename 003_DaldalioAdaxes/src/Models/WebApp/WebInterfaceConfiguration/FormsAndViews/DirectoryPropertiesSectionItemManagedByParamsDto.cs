/*
 * ManagedBy parameters reuse every DirectoryObject item setting, override the discriminator, and
 * add owner types plus a nullable hide flag.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemManagedByParamsDto : DirectoryPropertiesSectionItemDnParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.ManagedBy;

	public ManagedByParamsOwnersTypes OwnersTypes { get; set; }

	public bool? HideManagerCanUpdateMembership { get; set; }
}
