/*
 * Plain user control that delegates to a presenter: it creates the presenter in init and routes
 * control state through it. This is the same flow as ViewScriptUserControlBase, but built on
 * UserControlBase without script registration.
 */
using System;
using System.Security.Permissions;
using System.Web;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class ViewUserControlBase : UserControlBase, IView2
    {
        private IPresenter presenter;
        protected abstract IPresenter CreatePresenter();

       
        public IPresenter Presenter
        {
            get { return this.presenter; }
        }

        #region event handlers & related methods
        protected override void OnInit(EventArgs e)
        {
            // The presenter must be set before base.OnInit, because the base chain and the
            // registration check below both read it.
            this.presenter = this.CreatePresenter();

            base.OnInit(e);
           

            // Control state is registered only when the presenter asks for it; otherwise the load
            // and save overrides are not called.
            if (this.Presenter.RequiredControlState)
            {
                this.Page.RegisterRequiresControlState(this);
            }
        }

        #region Control State

        /// <summary>
        /// The saved object is whatever the presenter's SaveControlState returned on the previous
        /// request.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            this.Presenter.LoadControlState(savedState);
        }

        protected override object SaveControlState()
        {
            return this.Presenter.SaveControlState();
        }
        #endregion
        #endregion


    }
}
