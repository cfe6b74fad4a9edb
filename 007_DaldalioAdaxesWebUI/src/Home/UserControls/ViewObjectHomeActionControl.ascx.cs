/*
 * Code-behind for the home action that views a chosen directory object: it exposes the object
 * picker and a viewer panel to ViewObjectHomeActionControlPresenter through explicit interface
 * members, and CreatePresenter binds that presenter to this instance.
 */
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.UI.Common;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class ViewObjectHomeActionControl : HomeActionControl, ViewObjectHomeActionControlPresenter._IViewObjectHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel ViewerPnl;

		#region ITargetObjectHomeActionControl Members

		/// <summary>
		/// Explicit implementation here relies on _IViewObjectHomeActionControl inheriting
		/// ITargetObjectHomeActionControl, because only the former is listed on the class.
		/// </summary>
		Daldalio.Adaxes.Web.Common.UserControls.ISelectDirectoryObjectControl ITargetObjectHomeActionControl.SelectTargetObjectControl
		{
			get { return SOCtrl; }
		}

		#endregion ITargetObjectHomeActionControl Members


		#region ViewObjectHomeActionControlPresenter._IViewObjectHomeActionControl Members

		/// <summary>
		/// Exposed as IPanel, so the presenter reaches the viewer area only through that interface.
		/// </summary>
		Daldalio.Adaxes.Web.Common.Controls.IPanel ViewObjectHomeActionControlPresenter._IViewObjectHomeActionControl.ViewerPanel
		{
			get { return ViewerPnl; }
		}

		#endregion ViewObjectHomeActionControlPresenter._IViewObjectHomeActionControl Members


		#region HomeActionControl Members

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new ViewObjectHomeActionControlPresenter(this);
		}

		protected override Daldalio.Adaxes.Web.Home.Controls.IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion HomeActionControl Members
	}
}
