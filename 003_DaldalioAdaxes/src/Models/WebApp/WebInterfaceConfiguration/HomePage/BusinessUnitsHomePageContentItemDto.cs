/*
 * Home page content item of the BusinessUnits kind, adding a page size setting.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class BusinessUnitsHomePageContentItemDto : HomePageContentItemDtoBase
{
	public override HomePageContentType Type => HomePageContentType.BusinessUnits;

	public int PageSize { get; set; }
}
