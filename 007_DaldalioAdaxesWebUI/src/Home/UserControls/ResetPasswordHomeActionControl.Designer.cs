using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;


using Daldalio.Adaxes.Web.UI.Home.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Home.UserControls;
using Control = System.Web.UI.Control;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class ResetPasswordHomeActionControl : HomeActionControl, IResetPasswordHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel RPwdCtrlPanel;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.ResetPasswordControl RPwdCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Button RPwdBtn;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Button CancelBtn;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.FormSubmitComponent FSubmitComponent;

		#region Implementation of IResetPasswordHomeActionControl

		public Daldalio.Adaxes.Web.Common.UserControls.ISelectDirectoryObjectControl SelectTargetObjectControl
		{
			get { return this.SOCtrl; }
		}

		public Daldalio.Adaxes.Web.Common.Controls.IPanel ResetPasswordControlPanel
		{
			get { return this.RPwdCtrlPanel; }
		}

		public Daldalio.Adaxes.Web.ManageDirectory.Controls.IResetPasswordControl ResetPasswordControl
		{
			get { return this.RPwdCtrl; }
		}

		public Daldalio.Adaxes.Web.Common.Controls.IButton ResetPasswordOkButton
		{
			get { return this.RPwdBtn; }
		}

		public Daldalio.Adaxes.Web.Common.Controls.IButton ResetPasswordCancelButton
		{
			get { return this.CancelBtn; }
		}

		protected override IPresenter CreatePresenter()
		{
			return new ResetPasswordHomeActionControlPresenter(this);
		}

		protected override IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion

	}
}
