/*
 * Parameter set for an account-options property item, storing the chosen flags as the ADSI user
 * flag enumeration from the interop layer.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemAccountOptionsParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.AccountOptions;

	public ADS_USER_FLAG_ENUM AccountOptions { get; set; }
}
