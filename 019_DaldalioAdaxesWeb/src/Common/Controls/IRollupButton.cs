/*
 * Rollup button contract with a caption, a CSS class for the caption label and a read-only content
 * panel.
 */
using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IRollupButton

	public interface IRollupButton : IWebControl
	{
		string Caption { get; set; }
		string CaptionLabelCssClass { get; set; }
		IPanel ContentPanel { get; }
	}

	#endregion
}
