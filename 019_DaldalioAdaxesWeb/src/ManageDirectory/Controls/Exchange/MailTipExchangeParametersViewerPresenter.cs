/*
 * Displays a recipient's MailTip read-only. Two alternative panels are used: one holds the MailTip
 * text, and the other is shown when no MailTip is set.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	public class MailTipExchangeParametersViewerPresenter : ExchangeParametersViewerPresenter<MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer>
	{
		public MailTipExchangeParametersViewerPresenter(MailTipExchangeParametersViewerPresenter._IMailTipExchangeParametersViewer view) : base(view)
		{
		}

		public interface _IMailTipExchangeParametersViewer : IExchangeParametersViewer
		{
			ILabel MailTipLabel { get; }

			IPanel DisabledMailTipPanel { get; }

			IPanel EnabledMailTipPanel { get; }
		}

		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
if (parameters == null)
	throw new ArgumentNullException("parameters");

// Null and empty MailTip are treated alike, and both show the disabled panel. In that case the
// label text is not cleared.
if (!string.IsNullOrEmpty(parameters.MailTip))
{
	View.EnabledMailTipPanel.Visible = true;
	View.DisabledMailTipPanel.Visible = false;

	View.MailTipLabel.Text = parameters.MailTip;
}
else
{
	View.EnabledMailTipPanel.Visible = false;
	View.DisabledMailTipPanel.Visible = true;
}
}
}
}
