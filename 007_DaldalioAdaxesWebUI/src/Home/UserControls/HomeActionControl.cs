/*
 * Abstract home-page action control built on the presenter-based user control. It exposes its
 * HomeAction and title control through IHomeActionControl by forwarding to protected members.
 */
using System.Web.UI;

using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    using HomeAction = Daldalio.Adaxes.Web.Home.HomeAction;

    public abstract class HomeActionControl : ViewUserControlBase, IHomeActionControl
    {
        /// <summary>
        /// Explicit implementation that forwards to the protected Action property, so only the
        /// interface and subclasses can reach it.
        /// </summary>
        HomeAction IHomeActionControl.Action
        {
            get
            {
                return Action;
            }
            set
            {
                Action = value;
            }
        }
        IHomeActionTitleControl IHomeActionControl.TitleControl
        {
            get
            {
                return TitleControl;
            }
        }
        /// <summary>
        /// Not kept in view state, so it is set again on each request.
        /// </summary>
        private HomeAction action;

        protected HomeAction Action
        {
            get { return this.action; }
            set { this.action = value; }
        }
        /// <summary>
        /// Each derived control supplies its own title control.
        /// </summary>
        protected abstract IHomeActionTitleControl TitleControl
        {
            get;
        }
    }
}
