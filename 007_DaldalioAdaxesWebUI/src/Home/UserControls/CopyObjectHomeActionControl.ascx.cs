/*
 * Code-behind for a home page action that copies a directory object: it hands the title, the
 * object picker, the copy panel and the copy control to a presenter through that presenter's view
 * interface. The protected fields are filled by ASP.NET from the markup controls with matching
 * IDs. CreatePresenter gives the presenter this instance, so the presenter reaches those controls
 * only through the interface members.
 */
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class CopyObjectHomeActionControl : HomeActionControl, CopyObjectHomeActionControlPresenter._ICopyObjectHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel CObjPnl;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.CopyObjectControl CObjCtrl;

		#region _ICopyObjectHomeActionControl Members

		/// <summary>
		/// Explicit implementation compiles here only because _ICopyObjectHomeActionControl
		/// inherits ITargetObjectHomeActionControl, which the class does not list itself.
		/// </summary>
		Daldalio.Adaxes.Web.Common.UserControls.ISelectDirectoryObjectControl ITargetObjectHomeActionControl.SelectTargetObjectControl
		{
			get { return SOCtrl; }
		}

		Daldalio.Adaxes.Web.Common.Controls.IPanel CopyObjectHomeActionControlPresenter._ICopyObjectHomeActionControl.CopyObjectControlPanel
		{
			get { return CObjPnl; }
		}

		Daldalio.Adaxes.Web.ManageDirectory.Controls.ICopyObjectControl CopyObjectHomeActionControlPresenter._ICopyObjectHomeActionControl.CopyObjectControl
		{
			get { return CObjCtrl; }
		}

		#endregion _ICopyObjectHomeActionControl Members


		#region HomeActionControl Members

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new CopyObjectHomeActionControlPresenter(this);
		}

		protected override Daldalio.Adaxes.Web.Home.Controls.IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion HomeActionControl Members
	}
}
