using System.Globalization;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a panel that can show an overlay icon (for example, disabled or expired) over its
	/// bottom right corner. The icon is one cell of the sprite named by <see cref="OverlayIconCssClass"/>,
	/// chosen by <see cref="OverlayIconIndex"/>; no icon is shown while the index is null.
	/// </summary>
	public class OverlayablePanel : Panel, IOverlayablePanel
	{
		private const string overlayIconCssClass = "overlayIcon";

		public int? OverlayIconIndex
		{
			get { return (int?)ViewState["OverlayIconIndex"]; }
			set { ViewState["OverlayIconIndex"] = value; }
		}

		public string OverlayIconCssClass
		{
			get { return (string)ViewState["OverlayIconCssClass"] ?? string.Empty; }
			set { ViewState["OverlayIconCssClass"] = value; }
		}

		public int OverlayIconWidth
		{
			get { return (int?)ViewState["OverlayIconWidth"] ?? 0; }
			set { ViewState["OverlayIconWidth"] = value; }
		}

		public int OverlayIconHeight
		{
			get { return (int?)ViewState["OverlayIconHeight"] ?? 0; }
			set { ViewState["OverlayIconHeight"] = value; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			base.RenderContents(writer);

			if (OverlayIconIndex == null)
			{
				return;
			}

			// The icon is placed in the bottom right corner of the panel; the sprite is shifted
			// left by one icon width per index.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, overlayIconCssClass + " " + OverlayIconCssClass);
			writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
			writer.AddStyleAttribute("right", "0px");
			writer.AddStyleAttribute("bottom", "0px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, OverlayIconWidth.ToString(CultureInfo.InvariantCulture) + "px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, OverlayIconHeight.ToString(CultureInfo.InvariantCulture) + "px");
			writer.AddStyleAttribute("background-position",
				(-OverlayIconIndex.Value * OverlayIconWidth).ToString(CultureInfo.InvariantCulture) + "px 0px");
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			writer.RenderEndTag();
		}
	}
}
