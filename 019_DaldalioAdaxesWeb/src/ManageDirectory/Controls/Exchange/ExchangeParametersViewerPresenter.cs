using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Base presenter class for viewing Exchange mail parameters implements all common logic.
    /// </summary>
    public abstract class ExchangeParametersViewerPresenter<T> : AuthenticatedUserPresenter<T>
         where T : IExchangeParametersViewer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeParametersViewerPresenter&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="view">The _IExchangeParametersViewer view.</param>
        protected ExchangeParametersViewerPresenter(T view)
            : base(view)
        {
        }
    }
}
