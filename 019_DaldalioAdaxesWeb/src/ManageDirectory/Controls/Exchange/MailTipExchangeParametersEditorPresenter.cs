/*
 * Edits a recipient's MailTip text through a single text box inside a panel. Configuration decides
 * whether the panel is shown. The SET_MAIL_TIP permission decides whether the text box is enabled.
 * Saving writes the text back only when the box is enabled, so a user without that permission
 * cannot change the stored MailTip.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	public class MailTipExchangeParametersEditorPresenter :
		ExchangeParametersEditorPresenter
	{
		public MailTipExchangeParametersEditorPresenter(MailTipExchangeParametersEditorPresenter._IMailTipExchangeParametersEditor view) : base(view)
		{
		}

		public new interface _IMailTipExchangeParametersEditor : IExchangeParametersEditor
		{
			IPanel MailTipPanel { get; }

			ITextBox MailTipTextBox { get; }
		}

		protected new _IMailTipExchangeParametersEditor View
		{
			get { return (_IMailTipExchangeParametersEditor)base.View; }
		}

		protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
		{
			// A null parameters object leaves the text box as it is.
			if (parameters == null) 
				return;

			View.MailTipTextBox.Text = parameters.MailTip;
		}

		protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
	{
 if (parameters == null)
	return;

// A disabled box means ApplyAccessControlRestrictions found no SET_MAIL_TIP permission. In that
// case the existing MailTip on parameters is left unchanged, rather than being overwritten with
// whatever the box displays.
if (View.MailTipTextBox.Enabled)
	parameters.MailTip = View.MailTipTextBox.Text;
}

protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
{
	if (allowedOperations == null)
		throw new ArgumentNullException("allowedOperations");

	base.ApplyAccessControlRestrictions(allowedOperations);

	// This enabled state is also the guard that SaveToParametersCore checks, so these two methods
	// must agree.
	View.MailTipTextBox.Enabled =
		allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAIL_TIP);
}

protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement,
	ExchangeParametersEditorPresenter.MailParametersInfo mailParamsInfo)
{
 if (configurationElement == null)
	throw new ArgumentNullException("configurationElement");

if (mailParamsInfo == null)
	throw new ArgumentNullException("mailParamsInfo");

 base.ConfigureVisibility(configurationElement, mailParamsInfo);

ExchangePropertyGroupElement mailTipProperty =
	configurationElement.MailTip;

// Only the panel is hidden. The text box's enabled state and its value are not affected.
View.MailTipPanel.Visible = mailTipProperty.Enabled;
}
}
}
