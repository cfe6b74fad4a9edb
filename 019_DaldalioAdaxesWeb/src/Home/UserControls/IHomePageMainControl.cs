using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for the Home and Business unit pages content.
	/// </summary>
	public interface IHomePageMainControl : IView2
	{
		/// <summary>
		/// Gets a <see cref="IHomePagePanel"/> object used for the Home Page actions.
		/// </summary>
		IHomePagePanel HomeActionPanel { get; }

		/// <summary>
		/// Gets a <see cref="IHomePagePanel"/> object used for the Home Page
		/// Active Directory group item.
		/// </summary>
		IHomePagePanel ActiveDirectoryPanel { get; }

		/// <summary>
		/// Gets a <see cref="IHomePagePanel"/> object used for the Business unit page
		/// container items.
		/// </summary>
		IHomePagePanel BusinessUnitPanel { get; }
	}
}
