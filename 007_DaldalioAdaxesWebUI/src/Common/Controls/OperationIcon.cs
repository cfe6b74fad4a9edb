/*
 * Renders a 16-pixel sprite icon for an operation. Before SpriteIcon computes the background
 * offset, it adds the base opIcon class and, depending on IconType, a standard-command or
 * custom-command class. IconType is kept in ViewState so it survives postbacks.
 */
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class OperationIcon : SpriteIcon
    {
        private const string defaultCssClass = "opIcon";
        private const string standardCommandIconCssClass = "opIcon-standardCommand";
        private const string customCommandIconCssClass = "opIcon-customCommand";

        private const int iconWidth = 16;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Set before the base call because SpriteIcon multiplies IconWidth by IconIndex for
            // the offset; for example, index 3 gives -48px.
            IconWidth = iconWidth;

            StringBuilder sb = new StringBuilder();
            // The existing CssClass comes first, and the fixed classes are appended to it through
            // HtmlUtils.AddCssClass.
            sb.Append(CssClass);

            HtmlUtils.AddCssClass(sb, defaultCssClass);

            // A null IconType matches no case, so only opIcon is added.
            switch (IconType)
            {
                case OperationIconType.Standard:
                    HtmlUtils.AddCssClass(sb, standardCommandIconCssClass);
                    break;
                case OperationIconType.Custom:
                    HtmlUtils.AddCssClass(sb, customCommandIconCssClass);
                    break;
            }

            CssClass = sb.ToString();
            base.AddAttributesToRender(writer);
        }

        public OperationIconType? IconType
        {
            // A missing ViewState entry unboxes to null, which means no icon type.
            get { return (OperationIconType?)ViewState["IconType"]; }
            set { ViewState["IconType"] = value; }
        }
    }
}
