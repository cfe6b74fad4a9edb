/*
 * Base control that hands its control state to a presenter built once in the constructor: it
 * registers for control state only if the presenter requires it, and stores its own base state and
 * the presenter's state together in one Pair.
 */
using System;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public abstract class ViewScriptControlBase : ScriptControlBase, IView2
    {
        private IPresenter presenter;

        protected abstract IPresenter CreatePresenter();

        protected ViewScriptControlBase()
        {
            // This runs before any derived constructor body, so overrides cannot use fields that
            // those bodies set.
            this.presenter = CreatePresenter();
        }

        public IPresenter Presenter
        {
            get { return presenter; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (this.Presenter.RequiredControlState)
            {
                this.Page.RegisterRequiresControlState(this);
            }
        }

        protected override void LoadControlState(object savedState)
        {
            // First holds the base state and Second holds the presenter's, matching the order
            // SaveControlState writes them in.
            Pair state = (Pair)savedState;
            base.LoadControlState(state.First);
            Presenter.LoadControlState(state.Second);
        }

        protected override object SaveControlState()
        {
            object baseState = base.SaveControlState();
            object presenterState = this.Presenter.SaveControlState();
            return new Pair(baseState, presenterState);
        }
    }
}
