/*
 * Main menu items a page can mark as selected; ViewReport selects Reports on load.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public enum MainMenuItemType
	{
		Nothing,
		Search,
		Home,
		Reports,
		MyFavorites,
		Basket
	}
}
