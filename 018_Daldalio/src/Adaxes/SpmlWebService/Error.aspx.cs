/*
 * Shows the last server error as a fatal-error page, putting its message in a label and its
 * details in a panel only when there are any. A COM exception wrapped in an HttpException is
 * unwrapped first. A FatalErrorException supplies its own description HTML; for other errors, the
 * inner exception's message is HTML-encoded.
 */
using System;
using System.Runtime.InteropServices;

using Resources;

using Daldalio.Adaxes.SpmlWebService.Common;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;

namespace Daldalio.Adaxes.SpmlWebService
{
	public class Error : Page
	{
		protected HtmlForm ErrorForm;
		protected Label MessageLabel;
		protected Panel DetailsPanel;

		protected override void OnLoad(EventArgs e)
		{
            base.OnLoad(e);

			this.Title = UIStrings.FatalError;

			Exception error = this.Server.GetLastError();
			if (error == null)
			{
				// Opened with no pending error, the page shows only its title.
				return;
			}

			this.Server.ClearError();

			HttpException httpException = error as HttpException;
			if (httpException != null)
			{
				COMException comException = httpException.InnerException as COMException;
				if (comException != null)
				{
					error = comException;
				}
			}

			this.MessageLabel.Text = error.Message;
			FatalErrorException fatalError = error as FatalErrorException;
			string descriptionHtml = null;
			if (fatalError != null)
			{
				descriptionHtml = fatalError.DescriptionHtml;
			}
			else
			{
				if (error.InnerException != null)
				{
					descriptionHtml = HttpUtility.HtmlEncode(error.InnerException.Message);
				}
			}

			if (descriptionHtml != null)
			{
				this.DetailsPanel.Visible = true;
				this.DetailsPanel.Controls.Add(new LiteralControl(descriptionHtml));
			}
		}
	}
}
