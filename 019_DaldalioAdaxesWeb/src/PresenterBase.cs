using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// A base presenter.
	/// </summary>
	/// <typeparam name="T">A type of a view which this presenter works with.</typeparam>
    public abstract class PresenterBase<T> where T : IViewBase
	{
        private readonly T view;

        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterBase&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="view">A view that should be observed by a presenter</param>
		protected PresenterBase(T view)
		{
            // A null view is rejected here, so View never returns null.
            if (view == null)
            {
                throw new System.ArgumentNullException("view");
            }

            this.view = view;
		}

        /// <summary>
        /// Gets a view that is observed.
        /// </summary>
        protected T View
        {
            get { return view; }
        }

        /// <summary>
        /// Initializes a view on which a presenter is working.
        /// </summary>
        public virtual void Load()
        {
        }

        /// <summary>
        /// Displays the given results
        /// </summary>
        /// <param name="operationResults">Results to display</param>
        protected void DisplayOperationsResult(IList<OperationResult> operationResults)
        {
            // An empty list shows nothing. A single result is shown as is, and several are wrapped
            // in one batch summary.
            if (operationResults.Count > 0)
            {
                if (operationResults.Count == 1)
                {
                    View.DisplayResult(operationResults[0]);
                }
                else
                {
                    View.DisplayResult(new BatchOperationResult(operationResults));
                }
            }
        }
	}
}
