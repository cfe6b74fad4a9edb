/*
 * Hyperlink control holding its navigation URL, the target window or frame name, and the link
 * text.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IHyperLink

	public interface IHyperLink : IWebControl
	{
		string NavigateUrl { get; set; }
		string Target { get; set; }
		string Text { get; set; }
	}

	#endregion
}
