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

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    public class MoveObjectHomeActionControl : HomeActionControl, IMoveObjectHomeActionControl
    {
        protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel STContainerPnl;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryContainerControl STContainerCtrl;

        public ISelectDirectoryObjectControl SelectTargetObjectControl
        {
            get { return this.SOCtrl; }
        }

        IPanel IMoveObjectHomeActionControl.SelectTargetContainerPanel
        {
            get { return this.STContainerPnl; }
        }

        ISelectDirectoryContainerControl IMoveObjectHomeActionControl.SelectTargetContainerControl
        {
            get  { return this.STContainerCtrl; }
        }

        protected override IPresenter CreatePresenter()
        {
            return new MoveObjectHomeActionControlPresenter(this);
        }

        protected override IHomeActionTitleControl TitleControl
        {
            get { return TitleCtrl; }
        }
    }
}
