namespace Daldalio.Adaxes.Web.UI.Common.Pages
{
    using System;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Pages;

    /// <summary>
    /// Represents base class for all views (pages) in the system.
    /// </summary>
    public abstract class ViewPageBase : PageBase, IView2
    {
        #region Fields

        /// <summary>
        /// The page's presenter object.
        /// </summary>
        private IPresenter presenter;

        #endregion

        #region Methods

        /// <summary>
        /// Creates presenter for this view (page).
        /// </summary>
        /// <returns>Concrete implementation of <see cref="IPresenter"/> for this page.</returns>
        protected abstract IPresenter CreatePresenter();

        #endregion

        #region IView2 Members

        IPresenter IView2.Presenter
        {
            get { return this.Presenter; }
        }

        #endregion
        /// <inheritdoc />
        protected override void OnInit(EventArgs e)
        {
            // The presenter is created before base.OnInit because the init steps and control-state
            // registration below read it.
            this.presenter = CreatePresenter();
            base.OnInit(e);

            if (Presenter.RequiredControlState)
            {
                // Control state is registered only when the presenter asks for it; the load and
                // save overrides below pass it to the presenter.
                this.Page.RegisterRequiresControlState(this);
            }
        }

        /// <inheritdoc />
        protected override void LoadControlState(object savedState)
        {
            Presenter.LoadControlState(savedState);
        }

        /// <inheritdoc />
        protected override object SaveControlState()
        {
            return Presenter.SaveControlState();
        }

        /// <summary>
        /// Gets the view's presenter object.
        /// </summary>
        /// <value>
        /// The view's presenter object.
        /// </value>
        protected IPresenter Presenter
        {
            get { return this.presenter; }
        }
    }
}
