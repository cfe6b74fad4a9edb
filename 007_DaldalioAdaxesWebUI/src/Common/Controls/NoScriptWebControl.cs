/*
 * Renders a noscript block holding a full-page notice that scripting is off, with steps for
 * turning it back on that are chosen by the browser the request reports. RenderBeginTag and
 * RenderEndTag replace the WebControl's own tag with a bare noscript element, so the control's id,
 * class and style attributes do not appear in the output. RenderContents picks the instruction
 * text, writes the notice markup and then adds a style block that stretches html, body, noscript
 * and form to full size.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Resources;
using System.Text.RegularExpressions;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class NoScriptWebControl : WebControl
    {
        /// <summary>
        /// Renders the opening tag.
        /// </summary>
        /// <param name="writer">A <see cref="HtmlTextWriter"/> to render the output to.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            // Writes a bare <noscript> with no attributes, so the control's CssClass and Style are
            // not rendered.
            writer.WriteFullBeginTag("noscript");
        }

        /// <summary>
        /// Renders the inner HTML of the web server control and its content to the parent control's writer using the specified <see cref="HtmlTextWriter"/> object.
        /// </summary>
        /// <param name="writer">A <see cref="HtmlTextWriter"/> to render the output to.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The browser name comes from the ASP.NET browser capabilities for the request; any
            // name not matched below leaves instructions null.
            string browser = this.Page.Request.Browser.Browser;
            string instructions;
            switch (browser)
            {
                case "IE":
                    instructions = Strings.NoscriptInstructionsIE;
                    break;
                case "Firefox":
                    instructions = Strings.NoscriptInstructionsFirefox;
                    break;
                // Requests reported as AppleMAC-Safari are split by user agent: one containing
                // "OPR" gets the Opera Next text, and all others get the Chrome text.
                case "AppleMAC-Safari":
                    string userAGent = this.Page.Request.UserAgent;
                    if (!string.IsNullOrEmpty(userAGent) && Regex.IsMatch(userAGent, "OPR"))
                    {
                        instructions = Strings.NoscriptInstructionsOperaNext;
                    }
                    else
                    {
                        instructions = Strings.NoscriptInstructionsChrome;
                    }
                    break;
                case "Opera":
                    instructions = Strings.NoscriptInstructionsOpera;
                    break;
                default:
                    instructions = null;
                    break;
            }

            // Fallback when no text was picked, or when the picked resource is empty: a user agent
            // with "Trident/7" followed anywhere later by "rv:11" gets the IE instructions.
            if (string.IsNullOrEmpty(instructions))
            {
                string userAGent = this.Page.Request.UserAgent;
                if (!string.IsNullOrEmpty(userAGent) && Regex.IsMatch(userAGent, @"Trident/7.*rv:11"))
                {
                    instructions = Strings.NoscriptInstructionsIE;
                }
            }

            // The notice is a full-size outer div holding a background div and a panel with a
            // title area and a content area; the three closing divs after the instructions close
            // content, panel and outer div in that order.
            writer.Write("<div id='noscript-notify'>");
            writer.Write("&nbsp;");
            writer.Write("<div class='noscript-notify-background'>&nbsp;</div>");
            writer.Write("<div class='noscript-notify-panel'>");

            writer.Write("<div class='noscript-notify-title'>");
            writer.Write("<span>" + Strings.NoScriptNotifyTitle + "</span>");
            writer.Write("</div>");

            writer.Write("<div class='noscript-notify-content'>");
            writer.Write("<span class='noscript-message'>");
                writer.Write(Strings.NoScriptNotifyText);
            writer.Write("</span>");
            // Each line of the instructions, split on '\n', becomes one list item; for example,
            // "Open Settings\nEnable scripts" gives two items. An empty string reaching this point
            // still yields one empty item.
            if (instructions != null)
            {
                writer.Write("<div class='noscript-browserSpecisicInstructionsPanel'>");

                writer.Write(Strings.NoScriptInstructionsBegin);
                string[] parts = instructions.Split('\n');
                writer.Write("<ul class='instruction-list'>");
                foreach (string part in parts)
                {                    
                    writer.Write("<li><span>");
                    writer.Write(part);
                    writer.Write("</span></li>");
                }
                writer.Write("</ul>");
                writer.Write("</div>");
            }

            writer.Write("</div>");
            writer.Write("</div>");
            writer.Write("</div>");
            // Gives html, body, noscript and form full width and height so the notice can cover
            // the window; browsers render noscript content only when scripting is off.
            writer.Write("<style type='text/css'>");
            writer.Write("html{ width: 100%; height: 100%;}");
            writer.Write("body{ width: 100%; height: 100%; position: relative;}");
            writer.Write("noscript{ width: 100%; height: 100%;}");
            writer.Write("form{ width: 100%; height: 100%;}");
            writer.Write("</style>");
        }

        /// <summary>
        /// Renders the closing tag.
        /// </summary>
        /// <param name="writer">A <see cref="HtmlTextWriter"/> to render the output to.</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            // Closes the bare noscript element opened in RenderBeginTag.
            writer.WriteEndTag("noscript");
        }
    }
}
