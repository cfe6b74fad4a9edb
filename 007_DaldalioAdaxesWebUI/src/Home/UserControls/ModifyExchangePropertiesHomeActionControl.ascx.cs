/*
 * Code-behind for the home action that modifies Exchange properties: it exposes the object picker
 * through ITargetObjectHomeActionControl and the title through TitleControl, and CreatePresenter
 * passes this instance to ModifyExchangePropertiesHomeActionControlPresenter, which works through
 * those members.
 */
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.UI.Common;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class ModifyExchangePropertiesHomeActionControl : HomeActionControl, ITargetObjectHomeActionControl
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

		/// <summary>
		/// Each call builds a fresh presenter that uses this control as its view.
		/// </summary>
		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new ModifyExchangePropertiesHomeActionControlPresenter(this);
		}

		protected override Daldalio.Adaxes.Web.Home.Controls.IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion HomeActionControl Members
	}
}
