/*
 * Panel that can show an overlay icon given by a nullable index, a CSS class and a width.
 */
using Daldalio.Adaxes.Web.Configuration;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IOverlayablePanel

	public interface IOverlayablePanel : IPanel
	{
		int? OverlayIconIndex { get; set; }
		string OverlayIconCssClass { get; set; }
		int OverlayIconWidth { get; set; }
	}

	#endregion
}
