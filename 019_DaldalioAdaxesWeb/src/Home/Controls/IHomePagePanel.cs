using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home.Controls
{
	/// <summary>
	/// Represents a panel that can be displayed on <see cref="Pages.HomePage"/>
	/// and <see cref="Pages.BusinessUnitPage"/> pages.
	/// </summary>
	public interface IHomePagePanel : IPanel
	{
		/// <summary>
		/// Gets a repeater that can be used to display the home page groups.
		/// </summary>
		IRepeater GroupItemRepeater { get; }

		/// <summary>
		/// Gets a panel that should be displayed when the panel doesn't contain
		/// any other visible group items. This panel usually contains an image
		/// and a text label.
		/// </summary>
		IPanel EmptyContentPanel { get; }

		/// <summary>
		/// Gets an image that should be displayed when the panel doesn't contain
		/// any other visible group items.
		/// </summary>
		IImage EmptyContentImage { get; }

		/// <summary>
		/// Gets a text label that should be displayed when the panel doesn't contain
		/// any other visible group items.
		/// </summary>
		ILabel EmptyContentLabel { get; }
	}
}
