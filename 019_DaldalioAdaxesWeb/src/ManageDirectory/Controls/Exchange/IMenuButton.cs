using Daldalio.Adaxes.Web.Common.Controls;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represent dropdown link button with body action and menu items. Each of the menu items
	/// contain cross js link with all paramters. Inner link to a #id on the page.
	/// </summary>
	public interface IMenuButton : IWebControl
	{
		/// <summary>
		/// Gets Collection of ListItems with menu items captions and cross navigation links.
		/// </summary>
		ListItemCollection Items { get; }
	}
}
