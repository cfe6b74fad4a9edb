/*
 * Pipelined counterpart of the approval request container that guards each query with a check on
 * the caller's access token. GetApprovalRequests, GetApprovalRequests2 and
 * GetProcessedApprovalRequests throw unless the caller is a configuration-set administrator or an
 * internal trustee, then call the same ApprovalsHelper methods, passing this wrapper.
 * FindApprovalRequests applies that check only to MyApprovals queries and returns a pipelined
 * directory searcher.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Provides the methods to access a container that stores approval request objects in a pipelined manner.
    /// </summary>
    [ComVisible(true)]
    public class AdmApprovalRequestContainerPipelined : AdmContainerPipelined, IAdmApprovalRequestContainer, IApprovalRequestQueries
    {
        /// <summary>
        /// The HRESULT given to ComExceptionBuilder, so a denied caller receives a COMException
        /// carrying this code.
        /// </summary>
        private const int AccessDeniedHResult = unchecked((int)0x80070005);

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmApprovalRequestContainerPipelined" /> class.
        /// </summary>
        /// <param name="nonPipelinedObject">Backing object for pipelining methods.</param>
        public AdmApprovalRequestContainerPipelined(AdmApprovalRequestContainer nonPipelinedObject)
            : base(nonPipelinedObject) { }

        #endregion

        #region IAdmApprovalRequestContainer implementation

        /// <inheritdoc/>
        public object GetApprovalRequests(ADM_APPROVALSTATE_ENUM requestState)
        {
            // The call is refused only when both conditions hold. For example, a caller who is
            // neither an administrator nor an internal trustee gets the exception, while one who
            // is either passes.
            if (!AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken) &&
                !ObjectInfo.ClientContext.AccessToken.IsInternalTrustee)
            {
                throw new ComExceptionBuilder(AccessDeniedHResult).CreateException();
            }

            // Passes this wrapper, not the backing container, to the helper.
            return ApprovalsHelper.GetAllApprovalRequests(this, requestState, null, null);
        }

        #endregion

        #region IAdmApprovalRequestContainer2 Members

        /// <inheritdoc/>
        public object GetApprovalRequests2(
            ADM_APPROVALSTATE_ENUM requestStateArg,
            DateTime dateFromArg,
            DateTime dateToArg)
        {
            // Same administrator-or-internal-trustee rule as GetApprovalRequests; the date range
            // is only used once the check passes.
            if (!AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken) &&
                !ObjectInfo.ClientContext.AccessToken.IsInternalTrustee)
            {
                throw new ComExceptionBuilder(AccessDeniedHResult).CreateException();
            }

            return ApprovalsHelper.GetAllApprovalRequests(this, requestStateArg, dateFromArg, dateToArg);
        }

        #endregion

        #region IAdmApprovalRequestContainer3 Members

        /// <inheritdoc/>
        public object GetProcessedApprovalRequests(
            ADM_APPROVALSTATE_ENUM requestStateArg,
            DateTime dateFromArg,
            DateTime dateToArg)
        {
            // Same check again before querying processed requests.
            if (!AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken) &&
                !ObjectInfo.ClientContext.AccessToken.IsInternalTrustee)
            {
                throw new ComExceptionBuilder(AccessDeniedHResult).CreateException();
            }

            return ApprovalsHelper.GetProcessedApprovals(this, requestStateArg, dateFromArg, dateToArg);
        }

        #endregion

        #region IAdmApprovalRequestContainer4 Members

        /// <inheritdoc />
        public IAdmDirectorySearcher FindApprovalRequests(ApprovalRequestQueryParams parameters)
        {
            // Null parameters are rejected before their Type is read below.
            ExceptionHelper.ThrowIfNull(parameters, "parameters");

            // Only the MyApprovals query type is restricted here; every other type goes straight
            // on to the search.
            if (parameters.Type == ApprovalRequestQueryType.MyApprovals &&
                !AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken) &&
                !ObjectInfo.ClientContext.AccessToken.IsInternalTrustee)
            {
                throw new ComExceptionBuilder(AccessDeniedHResult).CreateException();
            }

            SearchParameters searchParams = ApprovalsHelper.GetParamsToFindApprovalRequest(this, parameters);
            // The caller gets an AdmDirectorySearchPipelined built with the client context, in
            // place of the DirectorySearcher that the backing container returns.
            return new AdmDirectorySearchPipelined(searchParams, this.ObjectInfo.ClientContext);
        }

        #endregion
    }
}
