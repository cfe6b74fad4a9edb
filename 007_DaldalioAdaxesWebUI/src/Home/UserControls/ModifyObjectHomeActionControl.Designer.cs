using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;


using Daldalio.Adaxes.Web.UI.Home.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Home.UserControls;
using Control = System.Web.UI.Control;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class ModifyObjectHomeActionControl : HomeActionControl, IModifyObjectHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel FormViewPnl;

		public Daldalio.Adaxes.Web.Common.Controls.IPanel FormViewPanel
		{
			get { return this.FormViewPnl;  }
		}

		#region ITargetObjectHomeActionControl Members

		public ISelectDirectoryObjectControl SelectTargetObjectControl
		{
			get { return this.SOCtrl;  }
		}

		protected override IPresenter CreatePresenter()
		{
			return new ModifyObjectHomeActionControlPresenter(this);
		}

		protected override IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}
		#endregion
	}


}
