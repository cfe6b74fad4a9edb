/*
 * Home action for changing a group member. It exposes a title control and two directory object
 * pickers, one for the target object and one for the group, through
 * IChangeGroupMemberHomeActionControl. CreatePresenter hands this instance to a
 * ChangeGroupMemberHomeActionControlPresenter.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Home.UserControls;

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    public class ChangeGroupMemberHomeActionControl : HomeActionControl, IChangeGroupMemberHomeActionControl
    {
        protected UI.Home.Controls.HomeActionTitleControl TitleCtrl;
        protected UI.Common.Controls.SelectDirectoryObjectControl STObjCtrl;
        protected UI.Common.Controls.SelectDirectoryObjectControl SGroupCtrl;


        /// <summary>
        /// Returns the STObjCtrl field as is, typed as the picker interface.
        /// </summary>
        public ISelectDirectoryObjectControl SelectTargetObjectControl
        {
            get
            {
                return STObjCtrl;
            }
        }

        /// <summary>
        /// Returns the SGroupCtrl field as is; it is a separate picker from the target-object one.
        /// </summary>
        public ISelectDirectoryObjectControl SelectGroupControl
        {
            get
            {
                return SGroupCtrl;
            }
        }

        protected override IPresenter CreatePresenter()
        {
            return new ChangeGroupMemberHomeActionControlPresenter(this);
        }

        /// <summary>
        /// Returns TitleCtrl, typed as the title interface, for the HomeActionControl base.
        /// </summary>
        protected override IHomeActionTitleControl TitleControl
        {
            get
            {
                return TitleCtrl;
            }
        }

        /// <summary>
        /// These explicit IControl events attach handlers straight to the ASP.NET lifecycle events,
        /// so subscribers through the interface get the same notifications.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }
    }
}
