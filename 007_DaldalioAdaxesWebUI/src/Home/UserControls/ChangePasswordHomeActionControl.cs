/*
 * Home action for changing a password. It holds a picker for the target object, a panel with a
 * change-password control, OK and cancel buttons, and a form-submit component. CreatePresenter
 * hands this instance to a ChangePasswordHomeActionControlPresenter. That presenter can reach the
 * picker, panel, password control and buttons through the IChangePasswordHomeActionControl
 * properties, each of which returns its field as is.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    public class ChangePasswordHomeActionControl : HomeActionControl, IChangePasswordHomeActionControl
    {
        protected UI.Home.Controls.HomeActionTitleControl TitleCtrl;
        protected UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
        protected UI.Common.Controls.Panel CPwdCtrlPanel;
        protected UI.ManageDirectory.Controls.ChangePasswordControl CPwdCtrl;
        protected UI.Common.Controls.Button CPwdBtn;
        protected UI.Common.Controls.Button CancelBtn;
        protected UI.Common.Controls.FormSubmitComponent FSubmitComponent;


        public ISelectDirectoryObjectControl SelectTargetObjectControl
        {
            get
            {
                return SOCtrl;
            }
        }

        /// <summary>
        /// Returns CPwdCtrlPanel typed as IPanel, separate from the ChangePasswordControl property
        /// below.
        /// </summary>
        public IPanel ChangePasswordControlPanel
        {
            get
            {
                return CPwdCtrlPanel;
            }
        }

        public IChangePasswordControl ChangePasswordControl
        {
            get
            {
                return CPwdCtrl;
            }
        }

        /// <summary>
        /// The OK and cancel buttons are exposed only as IButton.
        /// </summary>
        public IButton ChangePasswordOkButton
        {
            get
            {
                return CPwdBtn;
            }
        }

        public IButton ChangePasswordCancelButton
        {
            get
            {
                return CancelBtn;
            }
        }

        protected override IPresenter CreatePresenter()
        {
            return new ChangePasswordHomeActionControlPresenter(this);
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
