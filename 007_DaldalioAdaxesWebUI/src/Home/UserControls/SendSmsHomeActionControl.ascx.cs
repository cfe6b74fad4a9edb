/*
 * Code-behind for the home action that sends an SMS to a chosen directory object. It passes the
 * object picker, the panel holding the SMS text editor, the editor, and the OK and Cancel buttons
 * to SendSmsHomeActionControlPresenter through explicit interface members. The presenter can reach
 * these controls only through its view interface, and CreatePresenter binds that presenter to this
 * instance.
 */
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.UI.Common;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class SendSmsHomeActionControl : HomeActionControl, SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel SendSmsCtrlPanel;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.SmsTextEditor SmsTxtEditor;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Button OkBtn;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Button CancelBtn;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.FormSubmitComponent FSubmitComponent;

		#region ITargetObjectHomeActionControl members

		/// <summary>
		/// Explicit implementation compiles only because _ISendSmsHomeActionControl inherits
		/// ITargetObjectHomeActionControl, since the class lists only the former.
		/// </summary>
		Daldalio.Adaxes.Web.Common.UserControls.ISelectDirectoryObjectControl ITargetObjectHomeActionControl.SelectTargetObjectControl
		{
			get { return SOCtrl;}
		}

		#endregion ITargetObjectHomeActionControl members


		#region SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl members

		Daldalio.Adaxes.Web.Common.Controls.IPanel SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl.SmsTextEditorPanel
		{
			get { return SendSmsCtrlPanel; }
		}

		Daldalio.Adaxes.Web.ManageDirectory.Controls.ISmsTextEditor SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl.SmsTextEditor
		{
			get { return SmsTxtEditor; }
		}

		/// <summary>
		/// The buttons are handed over as IButton, so the presenter works with them through that
		/// interface rather than the concrete Button type.
		/// </summary>
		Daldalio.Adaxes.Web.Common.Controls.IButton SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl.SendSmsOkButton
		{
			get { return OkBtn; }
		}

		Daldalio.Adaxes.Web.Common.Controls.IButton SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl.SendSmsCancelButton
		{
			get { return CancelBtn; }
		}

		#endregion SendSmsHomeActionControlPresenter._ISendSmsHomeActionControl members


		#region HomeActionControl Members

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new SendSmsHomeActionControlPresenter(this);
		}

		protected override Daldalio.Adaxes.Web.Home.Controls.IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion HomeActionControl Members
	}
}
