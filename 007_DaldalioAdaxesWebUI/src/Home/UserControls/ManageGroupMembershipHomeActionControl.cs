/*
 * Home action for managing a group's membership. It exposes a title control, a group picker and a
 * member editor through IManageGroupMembershipHomeActionControl. CreatePresenter hands this
 * instance to a ManageGroupMembershipHomeActionControlPresenter.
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
    public class ManageGroupMembershipHomeActionControl : HomeActionControl,
        IManageGroupMembershipHomeActionControl
    {
        protected UI.Home.Controls.HomeActionTitleControl TitleCtrl;
        protected UI.Common.Controls.SelectDirectoryObjectControl SGroupCtrl;
        protected UI.ManageDirectory.Controls.DirectoryObjectMembersControl GrMembersCtrl;


        /// <summary>
        /// Returns the SGroupCtrl field as is, typed as the picker interface.
        /// </summary>
        public ISelectDirectoryObjectControl SelectGroupControl
        {
            get
            {
                return SGroupCtrl;
            }
        }

        /// <summary>
        /// The field is a DirectoryObjectMembersControl but is handed out only as
        /// IMembershipInfoControl.
        /// </summary>
        public Web.ManageDirectory.UserControls.IMembershipInfoControl GroupMemberEditor
        {
            get
            {
                return GrMembersCtrl;
            }
        }

        protected override IPresenter CreatePresenter()
        {
            return new ManageGroupMembershipHomeActionControlPresenter(this);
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
        /// These explicit IControl events attach handlers straight to the ASP.NET lifecycle events.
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
