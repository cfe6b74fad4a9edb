using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Interface for pages that display directory objects via <see cref="IDirectoryObjectControl"/> control.
	/// </summary>
	public interface IDirectoryObjectControlPage : IDirectoryObjectPage
	{
		/// <summary>
		/// Returns <see cref="IDirectoryObjectControl"/> instance displayed on this page.
		/// </summary>
		IDirectoryObjectControl MainControl { get; set; }
	}
}
