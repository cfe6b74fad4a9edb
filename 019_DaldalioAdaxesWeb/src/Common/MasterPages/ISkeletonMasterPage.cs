/*
 * Contract for the outer master page. It exposes the logo image and visibility switches for quick
 * search, the My panel, each main menu item and each My link, along with a URL for the My
 * Properties link. It also holds the Pss panels, links and dialogs for enrollment and
 * disenrollment. Callers can pass it a pending request count to display and a warning message to
 * show.
 */
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;

namespace Daldalio.Adaxes.Web.Common.MasterPages
{
	public interface ISkeletonMasterPage : IView
	{
		IImage LogoImage { get; }

		bool FetchingPendingApprovalsEnabled { get; set; }
		bool QuickSearchPanelVisible { get; set; }
		bool IsMyPanelVisible { get; set; }

		bool SearchMenuItemVisible { get; set; }
		bool HomeMenuItemVisible { get; set; }
		bool ReportsMenuItemVisible { get; set; }
		bool FavoritesMenuItemVisible { get; set; }
        bool BasketMenuItemVisible { get; set; }

        bool MyFavoritesLinkVisible { get; set; }
        bool MyPropertiesLinkVisible { get; set; }
        string MyPropertiesLinkUrl { get; set; }
		bool MyTeamLinkVisible { get; set; }
		bool MyDepartmentLinkVisible { get; set; }
		bool MyManagedObjectsLinkVisible { get; set; }
		bool MyApprovalsLinkVisible { get; set; }
		bool MyRequestsLinkVisible { get; set; }
        bool MySettingsLinkVisible { get; set; }

		IPanel PssPanel { get; }
		IPanel PssLinksPanel { get; }
        IPanel PssEnrollPanel { get; }
        IHyperLink PssEnrollLink { get; }
        IPanel PssDisenrollPanel { get; }
        ILinkButton PssDisenrollLinkButton { get; }
		IDialog PssEnrollDialog { get; }
        ISpecifyPropertyDialog PssSpecifyPropertyDialog { get; }

		void DisplayMyPendingRequestCount(int count);
		void ShowWarning(string message);
	}
}
