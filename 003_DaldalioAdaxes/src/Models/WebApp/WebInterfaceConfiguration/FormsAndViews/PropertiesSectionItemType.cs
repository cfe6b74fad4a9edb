/*
 * Property section item kinds, implicitly numbered from Unknown at 0 to DateTime at 10.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	public enum PropertiesSectionItemType
	{ 
		Unknown = 0,
		AccountOptions,
		Boolean,
		DirectoryObject,
		PrimarySecondary,
		ManagedBy,
		Multiline,
		Password,
		Binary,
		PhoneNumber,
		DateTime
	}
}
