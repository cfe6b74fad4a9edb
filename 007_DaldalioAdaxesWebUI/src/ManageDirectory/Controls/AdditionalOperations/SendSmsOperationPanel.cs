/*
 * Additional operation that puts a Send SMS link into the panel's content cell. The link opens a
 * SendSmsDialog, and SendSmsOperationPanelPresenter is bound to this panel.
 */
using System;
using System.Web.UI;

using Resources;

using Daldalio.Adaxes.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// Provides Send Sms Operation for the Additional Operation panel
	/// </summary>
	public class SendSmsOperationPanel : AdditionalOperationPanel
	{
		#region AdditionalOperationPanel members

		#region Protected methods

		protected override IPresenter CreatePresenter()
		{
			return new SendSmsOperationPanelPresenter(this);
		}

		protected override Control CreateMainControl(Control parentControl)
		{
            if (parentControl == null)
                throw new ArgumentNullException("parentControl");

			DialogHyperLink dialogLink = new DialogHyperLink();
			// The link is added to the parent before its text, style and dialog are set, and the
			// dialog gets the fixed ID SendSmsDlg.
			parentControl.Controls.Add(dialogLink);
			dialogLink.LinkText = Strings.SendSms;
			dialogLink.LinkCssClass = AdditionalOperationLinkCssClass;
			SendSmsDialog dialog = new SendSmsDialog();
			dialog.ID = "SendSmsDlg";
			dialogLink.Dialog = dialog;

			// The link, not the dialog, becomes the panel's main control.
			return dialogLink;
		}

		#endregion Protected methods

		#endregion AdditionalOperationPanel members
	}
}
