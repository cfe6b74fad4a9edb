using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home.Controls
{
	/// <summary>
	/// Represents a panel which can be used on <see cref="Pages.HomePage"/>
	/// and <see cref="Pages.BusinessUnitPage"/> pages.
	/// </summary>
	public interface IHomePageBusinessUnitPanel : IHomePagePanel
	{
		/// <summary>
		/// Gets a repeater that can be used to display the container navigation items.
		/// </summary>
		IRepeater ContainerRepeater { get; }
	}
}
