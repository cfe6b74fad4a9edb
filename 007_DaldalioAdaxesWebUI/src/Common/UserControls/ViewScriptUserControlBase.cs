/*
 * Script-enabled user control that creates a presenter in init and hands control state to it. The
 * presenter exists before base init runs, and control state is registered only if the presenter
 * asks for it.
 */
using System;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    public abstract class ViewScriptUserControlBase : ScriptUserControlBase, IView2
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
            // Created before base.OnInit so that anything in the base init chain, and
            // LoadControlState, already have a presenter.
            this.presenter = this.CreatePresenter();

            base.OnInit(e);

            // Without this registration ASP.NET would not call LoadControlState or
            // SaveControlState for this control.
            if (this.Presenter.RequiredControlState)
            {
                this.Page.RegisterRequiresControlState(this);
            }
        }


        #region Control State

        /// <summary>
        /// Control state is owned by the presenter; the control only passes it through.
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
