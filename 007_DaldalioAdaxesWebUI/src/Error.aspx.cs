/*
 * Shows the last unhandled server error on a styled error page. OnLoad takes the error, clears it,
 * and prefers a COM error wrapped inside an HttpException before showing its encoded message. The
 * details panel appears for a fatal error, which supplies its own HTML, or for an error with an
 * inner exception, whose message is encoded.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;

namespace Daldalio.Adaxes.Web.UI
{
    public class Error : Page
    {
        protected HtmlForm ErrorForm;
        protected ScriptManager ScriptManager;
        protected Label MessageLabel;
        protected Panel DetailsPanel;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CssReferencesBuilder.AddCssReferences(this, new[] { "ErrorPage.css" });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Title = Strings.FatalError;

            Exception exception = Server.GetLastError();
            if (exception == null)
            {
                // With no pending error, for example when the page is requested directly, only the
                // title is set.
                return;
            }

            // Clearing the error stops ASP.NET from handling the same error again after this page
            // renders.
            Server.ClearError();

            HttpException httpException = exception as HttpException;
            if (httpException != null)
            {
                COMException comException = httpException.InnerException as COMException;
                if (comException != null)
                {
                    // Only a COM error directly inside an HttpException replaces it; other inner
                    // exceptions are shown as details further down.
                    exception = comException;
                }
            }

            MessageLabel.Text = HttpUtility.HtmlEncode(exception.Message);

            FatalErrorException fatalException = exception as FatalErrorException;
            string details = null;
            if (fatalException != null)
            {
                // DescriptionHtml is added as markup as it stands, unlike the other messages,
                // which are HTML-encoded.
                details = fatalException.DescriptionHtml;
            }
            else if (exception.InnerException != null)
            {
                details = HttpUtility.HtmlEncode(exception.InnerException.Message);
            }

            if (details != null)
            {
                DetailsPanel.Visible = true;
                DetailsPanel.Controls.Add(new LiteralControl(details));
            }
        }
    }
}
