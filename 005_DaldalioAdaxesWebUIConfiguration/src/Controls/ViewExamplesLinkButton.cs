using System;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// Link that opens a window showing examples (HTML text from the form's resources).
	/// </summary>
	internal class ViewExamplesLinkButton : LinkLabel
	{
		/// <summary>
		/// Gets or sets the HTML text of the examples.
		/// </summary>
		public string HtmlResource { get; set; }

		/// <summary>
		/// Gets or sets the size of the examples window.
		/// </summary>
		public Size DialogSize { get; set; }

		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
		{
			base.OnLinkClicked(e);

			using (Form dialog = new Form())
			using (WebBrowser browser = new WebBrowser())
			{
				dialog.Text = Text;
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.ShowInTaskbar = false;
				dialog.MinimizeBox = false;
				dialog.MaximizeBox = false;
				if (!DialogSize.IsEmpty)
				{
					dialog.Size = DialogSize;
				}
				browser.Dock = DockStyle.Fill;
				browser.DocumentText = HtmlResource ?? string.Empty;
				dialog.Controls.Add(browser);
				dialog.ShowDialog(FindForm());
			}
		}
	}
}
