using System;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Represents a CollectView object located on the Web server that implements <see cref="IView"/> capabilities.
    /// The object instance collects all arrived events for future passing to another view with <see cref="PassChanges"/>.
    /// It performs calls that require change propagation immediately when received.
    /// </summary>
    public class CollectView : IView2
    {
        #region Fields

        private CollectHttpContext context;
        private CollectPageView page;

        private bool visible;

        private bool dataBindCalled;
        private bool focusCalled;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Leaves context and page null, so a derived class must set both through the protected
        /// setters before PassChanges runs.
        /// </summary>
        internal CollectView()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectView"/> class.
        /// </summary>
        /// <param name="prototype">The prototype object with initial values to use.</param>
        public CollectView(IView prototype)
        {
            if (prototype == null)
                throw new ArgumentNullException("prototype");

            context = new CollectHttpContext(prototype.Context);
            page = new CollectPageView(this, prototype.Page);

            visible = prototype.Visible;
        }

        #endregion Construction

        #region IControl specification

        public event EventHandler Init
        {
            // Lifecycle events never fire on a collecting view, so subscriptions are dropped.
            add { /* do nothing */ }
            remove { /* do nothing */ }
        }

        public event EventHandler Load
        {
            add { /* do nothing */ }
            remove { /* do nothing */ }
        }

        public event EventHandler PreRender
        {
            add { /* do nothing */ }
            remove { /* do nothing */ }
        }

        IHttpContext Controls.IControl.Context
        {
            get { return Context; }
        }

        public string ClientID
        {
            // Client identifiers belong to real controls only; a collecting view has none.
            get { throw new NotSupportedException(); }
        }

        public string ID 
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        IPage Controls.IControl.Page 
        {
            get { return page; }
        }

        public string UniqueID
        {
            get { throw new NotSupportedException(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public void DataBind()
        {
            // Only recorded here; the call is made on the target view in PassChanges.
            dataBindCalled = true;
        }

        public void Focus()
        {
            focusCalled = true;
        }

        public string ResolveUrl(string url)
        {
            throw new NotSupportedException();
        }

        #endregion IControl specification

        /// <summary>
        /// Gets the associated presenter (this object always returns <b>null</b>).
        /// </summary>
        /// <value></value>
        public IPresenter Presenter
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the context of this view.
        /// </summary>
        /// <value></value>
        public CollectHttpContext Context
        {
            get { return context; }
            protected set { context = value; }
        }

        /// <summary>
        /// Gets the page this view is associated to.
        /// </summary>
        /// <value></value>
        public CollectPageView Page
        {
            get { return page; }
            protected set { page = value; }
        }

        #region Methods

        /// <summary>
        /// Passes changes applied to this view to the specified view instance.
        /// </summary>
        /// <param name="targetView">The view to pass changes to.</param>
        public virtual void PassChanges(IView targetView)
        {
            if (targetView == null)
                throw new ArgumentNullException("targetView");

            // The reference check guards against a page that is this same object, which would
            // otherwise be passed twice.
            if (!ReferenceEquals(page, this))
                page.PassChanges(targetView.Page);

            context.PassChanges(targetView.Context);

            // Page and context changes are applied first, then visibility, data binding and focus.
            targetView.Visible = visible;

            if (dataBindCalled)
                targetView.DataBind();

            if (focusCalled)
                targetView.Focus();
        }

        #endregion Methods
    }
}
