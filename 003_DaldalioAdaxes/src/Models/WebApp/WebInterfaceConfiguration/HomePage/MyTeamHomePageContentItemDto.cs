/*
 * Home page content item of the MyTeam kind, adding no fields.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class MyTeamHomePageContentItemDto : HomePageContentItemDtoBase
{
	public override HomePageContentType Type => HomePageContentType.MyTeam;
}
