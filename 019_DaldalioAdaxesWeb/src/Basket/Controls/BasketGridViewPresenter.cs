using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Basket.Controls
{
    /// <summary>
    /// Represents the presenter of a grid view control that displays objects from basket.
    /// </summary>
    public class BasketGridViewPresenter : DirectoryGridViewBasePresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasketGridViewPresenter"/> class.
        /// </summary>
        /// <param name="view">The view of the presenter.</param>
        public BasketGridViewPresenter(IDirectoryGridViewBase view)
            : base(view)
        {
        }

        /// <summary>
        /// Creates a data loading operation of a grid view.
        /// </summary>
        /// <returns>A data loading operation of a grid view.</returns>
        protected override LoadGridViewDataOperation CreateLoadDataOperation()
        {
            // The loading status is set up with a "Loading" message and passes false to
            // PendingOperationStatus.
            return new LoadBasketGridViewDataOperation(
                new PendingOperationStatus(false, Strings.Loading));
        }
    }
}
