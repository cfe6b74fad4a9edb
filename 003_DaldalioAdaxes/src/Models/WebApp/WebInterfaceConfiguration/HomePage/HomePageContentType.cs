/*
 * Home page content kinds, numbered from Unknown at 0 to MyManagedObjects at 7.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage
{
	public enum HomePageContentType	// WI_HOMEPAGECONTENTTYPE_ENUM
	{
		Unknown = 0,
		DirectoryObjects,
		BusinessUnits,
		Report,
		ManagedDomains,
		MyTeam,
		MyDepartment,
		MyManagedObjects,
	}
}
