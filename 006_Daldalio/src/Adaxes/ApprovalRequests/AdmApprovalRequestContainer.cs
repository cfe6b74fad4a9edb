/*
 * Container object that holds approval requests and answers queries for them without any access
 * checks of its own. Creation runs the base create and then makes sure the container has a
 * configuration object id. The GetApprovalRequests, GetApprovalRequests2 and
 * GetProcessedApprovalRequests methods pass this container and their filters to ApprovalsHelper.
 * FindApprovalRequests turns query parameters into search parameters and returns a directory
 * searcher bound to the client context and the pipelined wrapper.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Provides methods that add helper functionality for container that stores approval request objects.
    /// </summary>
    [DirectoryObjectType("adm-ApprovalRequestContainer")]
    public class AdmApprovalRequestContainer : AdmContainer, IAdmApprovalRequestContainer, IApprovalRequestQueries
    {
        /// <summary>
        /// Shared by all instances; it links this type to AdmApprovalRequestContainerPipelined and
        /// IAdmApprovalRequestContainer.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmApprovalRequestContainerPipelined), typeof(IAdmApprovalRequestContainer));

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmApprovalRequestContainer"/> class.
        /// </summary>
        public AdmApprovalRequestContainer() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmApprovalRequestContainer"/> class.
        /// </summary>
        /// <param name="objectInfo">A set of common properties of the object.</param>
        /// <param name="entry">An entry that was obtained from a search result.</param>
        public AdmApprovalRequestContainer(AdmObjectInfo objectInfo, Daldalio.Adaxes.Adsi.Search.AdmSearchResult entry)
            : base(objectInfo, entry) { }

        #endregion

        #region IAdmObject implementation

        /// <inheritdoc/>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        /// <inheritdoc />
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            base.CreateObject(writePropertiesContext);
            // The object id is ensured only after the base create, so the container already exists
            // when the id is checked.
            ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
        }
        #endregion

        /// <inheritdoc/>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // The wrapper it returns carries the access checks that this class leaves out.
            return new AdmApprovalRequestContainerPipelined(this);
        }

        #region IAdmApprovalRequestContainer Members

        /// <inheritdoc/>
        public object GetApprovalRequests(ADM_APPROVALSTATE_ENUM requestState)
        {
            // Passes null for both dates, where GetApprovalRequests2 passes the caller's range.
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
            // Processed requests use a separate helper method from GetApprovalRequests2, though
            // the arguments are the same.
            return ApprovalsHelper.GetProcessedApprovals(this, requestStateArg, dateFromArg, dateToArg);
        }

        #endregion

        #region IAdmApprovalRequestContainer4 Members

        /// <inheritdoc />
        public IAdmDirectorySearcher FindApprovalRequests(ApprovalRequestQueryParams parameters)
        {
            // Null parameters are rejected before any search parameters are built.
            ExceptionHelper.ThrowIfNull(parameters, "parameters");

            SearchParameters searchParams = ApprovalsHelper.GetParamsToFindApprovalRequest(this, parameters);
            // The searcher gets this object's client context and its pipelined wrapper.
            return new DirectorySearcher(searchParams, this.ObjectInfo.ClientContext, this.Pipelined);
        }

        #endregion
    }
}
