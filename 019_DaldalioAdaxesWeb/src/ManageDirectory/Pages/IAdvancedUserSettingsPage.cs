using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Provides method for accessing to the cross page data with information about Advanced User Settings
	/// operation.
	/// </summary>
	public interface IAdvancedUserSettingsPage : IDirectoryObjectPage
	{
		/// <summary>
		/// Gets the <see cref="IAdvancedUserSettingsControl"/> on this page
		/// </summary>
		IAdvancedUserSettingsControl MainControl { get; }
	}
}
