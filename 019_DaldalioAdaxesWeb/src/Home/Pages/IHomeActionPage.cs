using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Home.UserControls;

namespace Daldalio.Adaxes.Web.Home.Pages
{
	/// <summary>
	/// Represents a custom Home page page.
	/// </summary>
	public interface IHomeActionPage : IPage
	{
		/// <summary>
		/// Gets or sets a name of a navigation panel on the page.
		/// </summary>
		string NavigationPanelName { get; set; }

		/// <summary>
		/// Adds the specified control to the actions collection to be displayed on
		/// the page under the navigation panel.
		/// </summary>
		void AddControl(IHomeActionControl control);
	}
}
