/*
 * Home page content item of the MyDepartment kind, adding nothing to the base.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class MyDepartmentHomePageContentItemDto : HomePageContentItemDtoBase
{
	public override HomePageContentType Type => HomePageContentType.MyDepartment;
}
