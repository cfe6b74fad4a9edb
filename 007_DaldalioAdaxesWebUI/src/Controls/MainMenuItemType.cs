/*
 * Names the main-menu items, with Nothing as the value that names none of them.
 */
namespace Daldalio.Adaxes.Web.UI.Controls
{
    public enum MainMenuItemType
    {
        Nothing,
        Search,
        Browsing,
        Reports,
        MyFavorites,
        Basket,
    }
}
