/*
 * Code-behind for the home action that moves an Exchange mailbox: it exposes only the object
 * picker and the title control, and CreatePresenter binds a
 * MoveExchangeMailboxHomeActionControlPresenter to this instance, which reads the picker through
 * ITargetObjectHomeActionControl.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Home.UserControls;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class MoveExchangeMailboxHomeActionControl : HomeActionControl, ITargetObjectHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;

		#region ITargetObjectHomeActionControl Members

		public Daldalio.Adaxes.Web.Common.UserControls.ISelectDirectoryObjectControl SelectTargetObjectControl
		{
			get { return SOCtrl; }
		}

		#endregion ITargetObjectHomeActionControl Members


		#region HomeActionControl Members

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			// Each call returns a new presenter whose view is this control.
			return new MoveExchangeMailboxHomeActionControlPresenter(this);
		}

		protected override Daldalio.Adaxes.Web.Home.Controls.IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion HomeActionControl Members
	}
}
