/*
 * Reads approval requests stored under a container object and builds the view model the web layer
 * shows for one request. It finds the request by GUID and objectClass, reads its attributes from
 * the search result, and checks whether the current user started the request or may approve it.
 * When the user is not the initiator, it resolves the initiator and asks the request's approvers
 * info; if that route is not possible, it scans the user's pending approvals. GetApproversAsync
 * binds the request object and returns the approvers' objectGuid values. Shared state comes only
 * from the base wrapper's Context, mainly its ObjectProvider.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Runtime.InteropServices;



namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public interface IAdmApprovalRequestsContainerWrapper : IAdmTopWrapper
    {
        Task<ApprovalRequestModel> GetRequestAsync(Guid approvalRequestId, AuthenticatedUserAccountInfo currentUserInfo);
        Task<Guid[]> GetApproversAsync(Guid approvalRequestId);
    }

    public class AdmApprovalRequestsContainerWrapper : AdmTopWrapper, IAdmApprovalRequestsContainerWrapper
    {
        public AdmApprovalRequestsContainerWrapper(IAdmTop admTop, AdmTopWrapperContext context)
            : base(admTop, context)
        {
        }

        /// <summary>
        /// Attributes missing from the search result keep defaults: null strings and keys, pending
        /// state, DateTime.MinValue, and an empty operation-type array. An unmatched id throws
        /// WebApiException with HTTP 404.
        /// </summary>
        public async Task<ApprovalRequestModel> GetRequestAsync(Guid approvalRequestId, AuthenticatedUserAccountInfo currentUserInfo)
        {
            // Only these attributes are loaded by the search. Any property read further down must
            // also be listed here, or ContainsProperty reports it as missing.
            var propertyToSelect = new[]
            {
                "adm-DescriptionOfOperationToApproveXml",
                "adm-DescriptionOfOperationToApprove",
                "adm-ApprovalState",
                "adm-ApprovalRequestCreationTime",
                "adm-ApprovalRequestorGuid",
                "adm-ProcessedByGuid",
                "adm-DenialOrCancelingReason",
                "adm-TargetObjectGuid",
                "adm-TypeNamesOfOperationToApprove"
            };

            var selector = GetRequestSeacher(approvalRequestId);
            var results = selector.ExecuteAsSearchResults(propertyToSelect);
            if (results.Length == 0)
            {
                throw new WebApiException(
                    string.Format(Strings.ApprovalRequestNotFound_srv, approvalRequestId),
                    HttpStatusCode.NotFound);
            }

            // The filter includes the request GUID, so only the first result is used.
            var approvalRequestRaw = results[0];

            string descriptionXml = null;
            if (approvalRequestRaw.ContainsProperty("adm-DescriptionOfOperationToApproveXml"))
            {
                descriptionXml =
                    (string)approvalRequestRaw.Properties["adm-DescriptionOfOperationToApproveXml"].Value;
            }

            string description = null;
            if (approvalRequestRaw.ContainsProperty("adm-DescriptionOfOperationToApprove"))
            {
                description = (string)approvalRequestRaw.Properties["adm-DescriptionOfOperationToApprove"].Value;
            }

            ADM_APPROVALSTATE_ENUM status = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
            if (approvalRequestRaw.ContainsProperty("adm-ApprovalState"))
            {
                status = (ADM_APPROVALSTATE_ENUM)approvalRequestRaw.Properties["adm-ApprovalState"].Value;
            }

            DateTime requestDate = new DateTime();
            if (approvalRequestRaw.ContainsProperty("adm-ApprovalRequestCreationTime"))
            {
                // The attribute holds a Windows file time, a count of 100-nanosecond ticks.
                // FromFileTimeUtc turns it into a UTC DateTime.
                requestDate =
                    DateTime.FromFileTimeUtc((long)approvalRequestRaw.Properties["adm-ApprovalRequestCreationTime"].Value);
            }

            DirectoryObjectKey initiatorKey = null;
            Guid? initiatorGuid = null;
            string initiatorDisplayName = null;
            bool isInitiatorScheduledTask = false;

            if (approvalRequestRaw.ContainsProperty("adm-ApprovalRequestorGuid"))
            {
                // new Guid(byte[]) needs exactly 16 bytes, in the byte order the directory stores.
                initiatorGuid =
                    new Guid((byte[])approvalRequestRaw.Properties["adm-ApprovalRequestorGuid"].Value);
                initiatorKey = new GuidDirectoryObjectKey(initiatorGuid.Value);
            }

            DirectoryObjectKey processedByKey = null;
            if (approvalRequestRaw.ContainsProperty("adm-ProcessedByGuid"))
            {
                var processedByGuid =
                    new Guid((byte[]) approvalRequestRaw.Properties["adm-ProcessedByGuid"].Value);
                processedByKey = new GuidDirectoryObjectKey(processedByGuid);
            }

            string reason = null;
            if (approvalRequestRaw.ContainsProperty("adm-DenialOrCancelingReason"))
            {
                reason = (string)approvalRequestRaw.Properties["adm-DenialOrCancelingReason"]
                    .Value;
            }

            // Determined whether current user is initiator
            // if user is initiator we do not need to waste time on other slow operations 
            // since we already know user have rights to view request
            bool isCurrentUserInitiator = false;

            var currentUserGuid = currentUserInfo.ObjectGuid;

            // The user counts as initiator only when both GUIDs are known and equal. When this is
            // true, the block below is skipped, so initiatorKey stays GUID-based,
            // initiatorDisplayName stays null and isCurrentUserApprover stays false.
            if (currentUserGuid != null && initiatorGuid != null)
            {
                isCurrentUserInitiator = currentUserGuid == initiatorGuid;
            }

            // is user is initiator we do not need to 
            // check if current user is approver
            // all there operations is pure heavy operations
            bool isCurrentUserApprover = false;
            if (!isCurrentUserInitiator)
            {
                IAdmTopWrapper initiator = null;
                try
                {
                    // When the request has no requestor GUID, initiatorKey is still null here. Any
                    // failure in this lookup is swallowed, and the initiator is then treated as
                    // unknown.
                    initiator = await Context.ObjectProvider.GetObjectAsync(initiatorKey);
                }
                catch
                {
                    initiatorKey = null;
                }

                if (initiator != null)
                {
                    // A resolved initiator replaces the GUID key with a DN key, and adds its name
                    // and whether it is a scheduled task.
                    initiatorKey = new DNDirectoryObjectKey(initiator.GetObjectDN());
                    initiatorDisplayName = initiator.Name.Value;
                    isInitiatorScheduledTask = initiator.Class == "adm-ScheduledTask";
                }

                // A null initiator is passed on, and IsCurrentUserApprover then falls back to
                // scanning the user's pending approvals.
                isCurrentUserApprover = await IsCurrentUserApprover(
                    initiator,
                    currentUserInfo,
                    approvalRequestId,
                    approvalRequestRaw.AdsPath.DN);
            }

            Guid? targetObjectGuid = null;
            if (approvalRequestRaw.ContainsProperty("adm-TargetObjectGuid"))
            {
                targetObjectGuid =
                    new Guid((byte[])approvalRequestRaw.Properties["adm-TargetObjectGuid"].Value);
            }

            DirectoryObjectKey targetObjectKey = null;
            // An empty GUID counts the same as a missing one, so the model then has no target key.
            if (targetObjectGuid != null && targetObjectGuid != Guid.Empty)
            {
                targetObjectKey = new GuidDirectoryObjectKey(targetObjectGuid.Value);
            }

            var typesOfOperation = new List<string>();
            if (approvalRequestRaw.ContainsProperty("adm-TypeNamesOfOperationToApprove"))
            {
                var typesOfOperationRaw = approvalRequestRaw.Properties[
                    "adm-TypeNamesOfOperationToApprove"];

                // Each value in this multi-valued attribute is cast to string. A value that is not
                // a string throws InvalidCastException.
                typesOfOperation = new List<string>(typesOfOperationRaw.Values.Count);
                foreach (string val in typesOfOperationRaw.Values)
                {
                    typesOfOperation.Add(val);
                }
            }

            return await Task.FromResult(new ApprovalRequestModel(
                approvalRequestId,
                descriptionXml,
                description,
                status,
                requestDate,
                initiatorKey,
                initiatorDisplayName,
                isInitiatorScheduledTask,
                processedByKey,
                reason,
                isCurrentUserInitiator,
                isCurrentUserApprover,
                targetObjectKey,
                typesOfOperation.ToArray()));
        }

        /// <summary>
        /// The request is bound through GetApprovalRequest, so an unknown id throws the same 404
        /// WebApiException as GetRequestAsync.
        /// </summary>
        public async Task<Guid[]> GetApproversAsync(Guid approvalRequestId)
        {
            var request = (IAdmApprovalRequest) (await GetApprovalRequest(approvalRequestId)).GetWrappedObject();
            var approversInfo = (IAdmRequestApproversInfo2) request.GetApproversInfo();

            // If the requestor or target object cannot be read, a DirectoryComException leaves it
            // null, and GetApproversEx receives null for it.
            IAdmTop initiator = null;
            try
            {
                initiator = request.Requestor;
            }
            catch (DirectoryComException)
            {
            }

            IAdmTop targetObject = null;
            try
            {
                targetObject = request.TargetObject;
            }
            catch (DirectoryComException)
            {
            }

            var approvers =
                approversInfo.GetApproversEx(initiator, targetObject);

            IList<Guid> guidApprovers = new List<Guid>();

            // Approvers whose objectGuid cannot be read or turned into a Guid are skipped without
            // an error, so the array can hold fewer entries than GetApproversEx returned.
            foreach (IADs approver in approvers)
            {
                Guid approverGuid;
                try
                {
                    approverGuid = new Guid((byte[]) approver.Get("objectGuid"));
                }
                catch (Exception)
                {
                    continue;
                }

                guidApprovers.Add(approverGuid);
            }

            return guidApprovers.ToArray();
        }

        /// <summary>
        /// The filter ANDs the request GUID with objectClass adm-ApprovalRequest, so a matching
        /// GUID on any other kind of object is not returned.
        /// </summary>
        private IDirectorySearcher GetRequestSeacher(Guid id)
        {
            var searcher = FindChildObject(false);
            searcher.CreateObjectParameters = new CreateDirectoryObjectParameters();
            searcher.SearchFilter = FilterBuilder.CreateAnded(
                FilterBuilder.Create(id), FilterBuilder.Create("objectClass", "adm-ApprovalRequest"));

            return searcher;
        }

        /// <summary>
        /// The search asks for no attributes and uses only the first result's DN, which is then
        /// bound as a full wrapper through the ObjectProvider.
        /// </summary>
        private async Task<IAdmTopWrapper> GetApprovalRequest(Guid approvalRequestId)
        {
            var selector = GetRequestSeacher(approvalRequestId);
            var items = selector.ExecuteAsSearchResults(null);
            if (items.Length == 0)
            {
                throw new WebApiException(
                    string.Format(Strings.ApprovalRequestNotFound_srv, approvalRequestId),
                    HttpStatusCode.NotFound);
            }

            var approvalRequestPath = new DN(items[0].AdsPath.DN);
            var approvalRequestKey = new DNDirectoryObjectKey(approvalRequestPath);

            return await Context.ObjectProvider.GetObjectAsync(approvalRequestKey);
        }

        /// <summary>
        /// Returns false when the current user cannot be resolved as a user object. Uses the
        /// request's own approver rules when the initiator and the target object are both readable.
        /// Otherwise it scans the user's pending approvals.
        /// </summary>
        private async Task<bool> IsCurrentUserApprover(
            IAdmTopWrapper initiator,
            AuthenticatedUserAccountInfo currentUserInfo,
            Guid approvalRequestId,
            string approvalRequestDn)
        {
            var currentUser = await GetCurrentUser(currentUserInfo);
            if (currentUser == null)
            {
                return false;
            }

            if (initiator == null)
            {
                // small optimization in case we do not know initiator
                // execute check manually
                return await IsCurrentUserApproverHeavy(currentUser, approvalRequestId);
            }

            // The request is bound again by the DN from the earlier search, because the search
            // result alone cannot answer IsApproverEx.
            var requestDn = new DNDirectoryObjectKey(new DN(approvalRequestDn));
            var request =
                (IAdmApprovalRequest)(await Context.ObjectProvider.GetObjectAsync(requestDn))
                .GetWrappedObject();

            var approversInfo = (IAdmRequestApproversInfo2)request.GetApproversInfo();
            IAdmTop targetObject = null;

            bool comFailed = false;
            try
            {
                targetObject = request.TargetObject;
            }
            catch (COMException)
            {
                comFailed = true;
            }

            // The fallback runs only when reading the target object threw COMException. A target
            // that reads as null is passed straight to IsApproverEx.
            if (comFailed)
            {
                return await IsCurrentUserApproverHeavy(currentUser, approvalRequestId);
            }

            var isApprover = approversInfo.IsApproverEx(
                currentUser.GetWrappedObject(),
                initiator.GetWrappedObject(),
                targetObject); // maybe it is null

            return isApprover;
        }

        /// <summary>
        /// Only pending approvals are scanned, so for a request that is already approved, denied or
        /// canceled this path always returns false.
        /// </summary>
        private async Task<bool> IsCurrentUserApproverHeavy(IAdmUserWrapper currentUser, Guid approvalRequestGuid)
        {
            var approvalRequests =
                await currentUser.GetApprovalsAsync(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);

            foreach (var approvalGuid in approvalRequests)
            {
                if (approvalGuid.Equals(approvalRequestGuid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the user by DN first. If the DN is null or no object has that DN, it falls back
        /// to the SID. Any other failure, or an object that is not a user wrapper, gives null.
        /// </summary>
        private async Task<IAdmUserWrapper> GetCurrentUser(AuthenticatedUserAccountInfo currentUserInfo)
        {
            IAdmTopWrapper currentUser = null;

            try
            {
                if (currentUserInfo.ObjectDN != null)
                {
                    try
                    {
                        var currentUserDn = new DNDirectoryObjectKey(currentUserInfo.ObjectDN);
                        currentUser = await Context.ObjectProvider.GetObjectAsync(currentUserDn);
                    }
                    catch (DirectoryObjectNotFoundException)
                    {
                    }
                }

                if (currentUser == null)
                {
                    var currentUserSid = new SidDirectoryObjectKey(currentUserInfo.ObjectSid);
                    currentUser = await Context.ObjectProvider.GetObjectAsync(currentUserSid);
                }
            }
            catch (Exception)
            {
                // This also catches a DirectoryObjectNotFoundException thrown by the SID lookup.
                return null;
            }

            return currentUser as IAdmUserWrapper;
        }
    }
}
