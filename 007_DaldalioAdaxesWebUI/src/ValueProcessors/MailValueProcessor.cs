/*
 * Displays e-mail addresses as a mail icon followed by a mailto link, kept together on one line.
 * Editing and searching stay with the single-line text box of the string processor.
 */
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Resources;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class MailValueProcessor : StringValueProcessor
    {
        public MailValueProcessor(string editorCssClass)
            : base(editorCssClass, TextBoxMode.SingleLine, 0)
        {
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new MailViewerAdapter();
        }

        private class MailViewerAdapter : ValueViewerAdapter
        {
            protected override WebControl CreateViewerForNotNullValue(ValueViewContext context,
                object value, KeyValueConfigurationCollection configParameters)
            {
                Panel panel = new Panel();
                // The <nobr> literal opened here and closed after the link keeps the icon and the
                // address from wrapping apart.
                panel.Controls.Add(new LiteralControl("<nobr>"));

                Image mailImage = new Image();
                mailImage.ImageUrl = CommonImages.BuildImageUrl("mail.png");
                // A fixed 12 by 9 pixel size, with a right margin and middle alignment, lines the
                // icon up beside the address text.
                mailImage.Width = new Unit(12d, UnitType.Pixel);
                mailImage.Height = new Unit(9d, UnitType.Pixel);
                mailImage.AlternateText = Strings.MailImageAlt;
                mailImage.Style[HtmlTextWriterStyle.MarginRight] = "5px";
                mailImage.Style[HtmlTextWriterStyle.VerticalAlign] = "middle";
                panel.Controls.Add(mailImage);

                string mail = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
                mail = HttpUtility.HtmlEncode(mail);

                HyperLink link = new HyperLink();
                link.Text = mail;
                link.NavigateUrl = "mailto:" + mail;
                // The tooltip comes from a template formatted with the current culture, which
                // receives the encoded address.
                link.ToolTip = string.Format(CultureInfo.CurrentCulture, ValueProcessorStrings.MailToTemplate, mail);

                panel.Controls.Add(link);
                panel.Controls.Add(new LiteralControl("</nobr>"));

                return panel;
            }
        }
    }
}
