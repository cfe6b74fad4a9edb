/*
 * Renders a panel holding an icon and a text, which is a hyperlink when LinkUrl is set and a plain
 * label otherwise. The icon is either a sprite chosen by IconIndex, IconWidth and IconCssClass, or
 * an image at IconUrl. Setting one kind resets the other in view state, so the kind set last wins.
 * The child controls are created during Render from the view state values.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Res = Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class IconLink : Panel, IIconLink
	{
		private const string iconLinkCssClass = "iconLink";

		public IconLink()
		{
		}

		public IconLink(string text, string iconUrl)
		{
			Text = text;
			IconUrl = iconUrl;
		}

		public IconLink(string text, string linkUrl, string iconUrl)
			: this(text, iconUrl)
		{
			LinkUrl = linkUrl;
		}

		public IconLink(string text, int iconIndex, int iconWidth, string iconCssClass)
		{
			Text = text;
			IconIndex = iconIndex;
			IconWidth = iconWidth;
			IconCssClass = iconCssClass;
		}

        public IconLink(string text, string linkUrl, int iconIndex, int iconWidth, string iconCssClass)
            :this(text, iconIndex, iconWidth, iconCssClass)
        {
			LinkUrl = linkUrl;
        }

		protected override void Render(HtmlTextWriter writer)
		{
            // The getter never returns null and falls back to -1, so -1 selects the image branch.
            if (IconIndex != null && IconIndex != -1)
            {
                var icon = new SpriteIcon();

                Controls.Add(icon);

                icon.IconIndex = IconIndex.Value;
                icon.IconWidth = IconWidth;
                icon.CssClass = IconCssClass;
            }
            else
            {
                var imgIcon = new Image();

                Controls.Add(imgIcon);

                imgIcon.ImageUrl = IconUrl;
            }
            
            // In both branches the tooltip falls back to Text when LinkToolTip is empty.
            if (!string.IsNullOrEmpty(LinkUrl))
			{
				var linkLabel = new HyperLink();
				Controls.Add(linkLabel);
				linkLabel.NavigateUrl = LinkUrl;
				linkLabel.Text = Text;
				linkLabel.ToolTip = string.IsNullOrEmpty(LinkToolTip) ? Text : LinkToolTip;
			}
			else
			{
				var label = new Label();
				Controls.Add(label);
				label.Text = Text;
				label.ToolTip = string.IsNullOrEmpty(LinkToolTip) ? Text : LinkToolTip;
			}

			// The children are added before the base call, so they are written inside the panel.
			base.Render(writer);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			
			HtmlUtils.AddCssClass(cssClassBuilder, iconLinkCssClass);
		}

		public int? IconIndex
		{
			get
			{
                return (int?) ViewState["IconIndex"] ?? -1;
			}
			set
			{
				ViewState["IconIndex"] = value;
                // Choosing a sprite clears IconUrl, and IconUrl's setter puts this back to -1, so
                // the two icon kinds exclude each other.
                ViewState["IconUrl"] = string.Empty;
			}
		}

		public int IconWidth
        {
			get
            {
				// There is no default, so this must be set before it is read; Render reads it only
				// in sprite mode.
				return (int)ViewState["IconWidth"];
			}
			set
            {
				ViewState["IconWidth"] = value;
			}
		}

        public string IconCssClass
        {
            get
            {
                return (string)ViewState["IconCssClass"] ?? string.Empty;
            }
            set
            {
                ViewState["IconCssClass"] = value;
            }
        }

		public string IconUrl
        {
			get
            {
                return (string)ViewState["IconUrl"] ?? string.Empty;
			}
			set
            {
				ViewState["IconUrl"] = value;
				ViewState["IconIndex"] = -1;
			}
		}

		public string Text
        {
			get
            {
                return (string)ViewState["Text"] ?? string.Empty;
			}
			set
            {
				ViewState["Text"] = value;
			}
		}

        public string LinkToolTip
        {
            get
            {
                return (string)ViewState["LinkToolTip"] ?? string.Empty;
            }
            set
        	{
                                ViewState["LinkToolTip"] = value;
                                }
        }

	    public string LinkUrl
		{
			get
            {
			    return (string)ViewState["LinkUrl"] ?? string.Empty;
			}
			set
            {
				ViewState["LinkUrl"] = value;
			}
		}
    }
}
