/*
 * Shows one frame of a horizontal CSS sprite. The img always points at a spacer image, and the
 * visible picture is the element's background, shifted left by IconWidth times IconIndex pixels.
 * Width and index live in ViewState, default to 0 and reject negative values.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class SpriteIcon : Image
    {
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // For example, width 16 and index 2 give position 32 and background-position "-32px";
            // when the product is zero nothing is written, leaving any stylesheet position in
            // place.
            int position = IconWidth * IconIndex;
            if (position != 0)
                Style["background-position"] = (-position).ToString(CultureInfo.InvariantCulture) + "px";

            base.AddAttributesToRender(writer);
        }

        public override string ImageUrl 
        {
            // The setter does nothing, so an ImageUrl from markup or code has no effect and the
            // picture must come from a CSS background.
            get { return CommonImages.BuildImageUrl("spacer.gif"); }
            set { }
        }

        public int IconWidth
        {
            get
            {
                object iconWidth = ViewState["IconWidth"];
                // A missing entry reads as 0, so an unset width puts every index at offset 0.
                return iconWidth == null ? 0 : (int)iconWidth;
            }
            set
            {
                // Negative values are rejected, so the computed offset never shifts the background
                // to the right.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                ViewState["IconWidth"] = value;
            }
        }

        public int IconIndex
        {
            get
            {
                object iconIndex = ViewState["IconIndex"];
                return iconIndex == null ? 0 : (int)iconIndex;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                ViewState["IconIndex"] = value;
            }
        }
    }
}
