/*
 * Supplies the approval-request grid with its own data-loading operation and the key under which
 * each user's page size and visible columns are saved. The base GridViewPresenter does the
 * loading, paging and saving, and the key depends on the view's GridType.
 */
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ApprovalRequests.Controls
{
    /// <summary>
    /// Represents a presenter for IApprovalRequestGridView.
    /// </summary>
    public class ApprovalRequestGridViewPresenter : GridViewPresenter
    {
        #region Constructors & Destructors

        /// <summary>
        /// Requiring IApprovalRequestGridView here is what lets PersistDataKey cast View back to
        /// read GridType.
        /// </summary>
        public ApprovalRequestGridViewPresenter(IApprovalRequestGridView view)
            : base(view)
        {
        }

        #endregion Constructors & Destructors

        #region Methods

        protected override LoadGridViewDataOperation CreateLoadDataOperation()
        {
            // The base presenter calls this only when no cached operation can be reused, then
            // initializes it with the view and queues it on the thread pool.
            return new LoadApprovalRequestOperation(new PendingOperationStatus(false, Strings.Loading));
        }

        #endregion Methods

        #region Properties

        protected override string PersistDataKey
        {
            get
            {
                // Each grid type keeps its own saved page size and columns; any type other than
                // Approvals shares the MyRequests key.
                switch (((IApprovalRequestGridView)View).GridType)
                {
                    case ApprovalRequestGridType.Approvals:
                        // Renaming either key leaves a user's existing saved settings under the
                        // old key, so LoadControl would no longer find them.
                        return "MyApprovals";

                    default:
                        return "MyRequests";
                }
            }
        }

        #endregion Properties
    }
}
