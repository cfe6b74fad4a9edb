namespace Daldalio.Adaxes.Web.UI
{
	public partial class Favorites
	{
		protected global::System.Web.UI.WebControls.Repeater SubMenuPathRepeater;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.Profile.FavoritesControl Ctrl;
	}
}
