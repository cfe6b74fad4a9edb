/*
 * Remotable entry point for approving, denying and reading approval requests that are identified
 * by a token. Every operation parses the token into a request object and an approver GUID, then
 * looks that GUID up across the whole directory. If no object is found, the operation throws with
 * E_ACCESSDENIED. Approve and deny rebind the request under the approver's own client context and
 * a pipelined wrapper before acting, so the action runs as that approver. GetApprovalRequest loads
 * selected attributes, builds object references for the requestor, target and processor, and
 * resolves them in one call into an ApprovalRequestInfo. Overloads without a reason pass null, and
 * the Ping methods do nothing.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public class ApprovalRequestOps : Daldalio.Remoting.MarshalByRefObjectBase, IApprovalRequestOps3
    {
        #region IApprovalRequestOps Members

        /// <summary>
        /// Older interface overloads pass a null reason.
        /// </summary>
        public void ApproveRequest(string requestToken)
        {
            ProcessRequest(requestToken, true, null);
        }

        public void DenyRequest(string requestToken)
        {
            ProcessRequest(requestToken, false, null);
        }

        /// <summary>
        /// Has an empty body and returns without doing anything.
        /// </summary>
        public void PingIWebUIApprovalRequestOps()
        {
        }

        #endregion

        #region IApprovalRequestOps2 Members

        public ApprovalRequestInfo GetApprovalRequest(string requestToken)
        {
            // A null property list selects the shared AdmObjectReferenceResolver.Instance below.
            return GetApprovalRequest(requestToken, null);
        }

        #endregion

        #region IApprovalRequestOps3 Members

        public void ApproveRequest(string requestToken, string reason)
        {
            ProcessRequest(requestToken, true, reason);
        }

        public void DenyRequest(string requestToken, string reason)
        {
            ProcessRequest(requestToken, false, reason);
        }

        public void PingIWebUIApprovalRequestOps2()
        {
        }

        public ApprovalRequestInfo GetApprovalRequest(string requestToken, string[] objectRefProperties)
        {
            // Parse returns the request through the out parameter and supplies the approver GUID
            // in its result.
            Guid approverGuid = ApprovalRequestTokenBuilder.Parse(requestToken, out IAdmApprovalRequest4 request).ApproverGuid;

            IAdmObject approver = FindApprover(approverGuid);
            if (approver == null)
            {
                // Uses the generic access-denied text, while ProcessRequest uses messages specific
                // to approving or denying.
                throw new Adsi.Exceptions.DirectoryComException(Resources.Strings.AccessDenied, Daldalio.Adaxes.Interop.ComHresult.E_ACCESSDENIED);
            }

            ((IADs)request).GetInfoEx(new[]
                              {
                                  "objectGuid",
                                  "adm-ApprovalRequestorGuid",
                                  "adm-ApprovalRequestCreationTime",
                                  "adm-ApprovalState",
                                  "adm-TargetObjectGuid",
                                  "adm-ProcessedByGuid",
                                  "adm-DenialOrCancelingReason",
                                  "adm-ApprovalRequestProcessingTime",
                              }, 0);

            // GetInfoEx has just loaded the listed attributes into the property cache in one call;
            // the reads below use those values.
            IAdmPropertyList data = (IAdmPropertyList)request;

            var requestToReference = new System.Collections.Generic.List<AdmObjectReference>();

            // Nullable .Value throws InvalidOperationException when the attribute is absent, so
            // objectGuid and the requestor GUID are required.
            Guid requestGuid = data.GetGuidAttributeValue("objectGuid").Value;
            Guid requestorGuid = data.GetGuidAttributeValue("adm-ApprovalRequestorGuid").Value;
            var requestorReference = AdmObjectReference.CreateFromGuid(requestorGuid);
            requestToReference.Add(requestorReference);
            
            // The creation time is stored as a large integer in Windows file time and is converted
            // as UTC.
            DateTime creationTime = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(data.GetAttributeValue<IADsLargeInteger>("adm-ApprovalRequestCreationTime", null)));
            // A missing state is read as pending.
            ADM_APPROVALSTATE_ENUM state = (ADM_APPROVALSTATE_ENUM)data.GetAttributeValue("adm-ApprovalState", (int)ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);

            // The target and the processor are optional; a reference is created and queued for
            // resolution only when its GUID is present.
            Guid? targetObjectGuid = data.GetGuidAttributeValue("adm-TargetObjectGuid");
            AdmObjectReference targetObjectReference = null;
            if (targetObjectGuid.HasValue)
            {
                targetObjectReference = AdmObjectReference.CreateFromGuid(targetObjectGuid.Value);
                requestToReference.Add(targetObjectReference);
            }

            Guid? processedByGuid = data.GetGuidAttributeValue("adm-ProcessedByGuid");
            AdmObjectReference processedByReference = null;
            if (processedByGuid.HasValue)
            {
                processedByReference = AdmObjectReference.CreateFromGuid(processedByGuid.Value);
                requestToReference.Add(processedByReference);
            }

            string reason = data.GetAttributeValue<string>("adm-DenialOrCancelingReason", null);

            DateTime? processingTime = null;
            IADsLargeInteger processingTimeProperty = data.GetAttributeValue<IADsLargeInteger>("adm-ApprovalRequestProcessingTime", null);
            // The processing time stays null when the attribute is absent or holds the never or
            // unspecified marker.
            if (processingTimeProperty != null && !AdsLargeInteger.IsNever(processingTimeProperty) && !AdsLargeInteger.IsUnspecified(processingTimeProperty))
            {
                processingTime = AdsiConvert.ToDateTimeUtc(processingTimeProperty);
            }

            AdmObjectReferenceResolver resolver = (objectRefProperties == null) ?
                AdmObjectReferenceResolver.Instance:
                new AdmObjectReferenceResolver(objectRefProperties);

            // The requestor, target and processor references go through one resolver call, and the
            // same reference objects are then passed to ApprovalRequestInfo.
            resolver.ResolveObjectReferences(requestToReference);

            return new ApprovalRequestInfo(requestGuid, requestorReference, creationTime, state, targetObjectReference, processedByReference, reason, processingTime);
        }

        public void PingIWebUIApprovalRequestOps3()
        {
        }

        #endregion

        /// <summary>
        /// Shared by all approve and deny overloads; approve chooses both the action and which
        /// not-allowed message is used.
        /// </summary>
        private static void ProcessRequest(string requestToken, bool approve, string reason)
        {
            Guid approverGuid = ApprovalRequestTokenBuilder.Parse(requestToken, out IAdmApprovalRequest4 request).ApproverGuid;

            IAdmObject approver = FindApprover(approverGuid);
            if (approver == null)
            {
                throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(
                    (approve ? Daldalio.Adaxes.Resources.Strings.ErrorNotAllowedToApproveRequest : Daldalio.Adaxes.Resources.Strings.ErrorNotAllowedToDenyRequest),
                    Daldalio.Adaxes.Interop.ComHresult.E_ACCESSDENIED);
            }

            ClientContext clientContext = AdsiHelper.CreateUserClientContext(approver);

            IAdmObject iAdmObject = (IAdmObject)request;
            // The approver's context is assigned before AsPipelined, and request is then replaced
            // by the pipelined object, so ApproveEx or Deny runs on that object.
            iAdmObject.ObjectInfo.ClientContext = clientContext;
            request = (IAdmApprovalRequest4)iAdmObject.AsPipelined();

            if (approve)
            {
                // Approval uses ApproveEx from IAdmApprovalRequest4, and denial uses Deny from the
                // base interface; both receive the possibly null reason.
                request.ApproveEx(reason);
            }
            else
            {
                ((IAdmApprovalRequest)request).Deny(reason);
            }
        }

        /// <summary>
        /// Searches everywhere for an object with this GUID and binds the first result; returns
        /// null when nothing matches.
        /// </summary>
        private static IAdmObject FindApprover(Guid approverGuid)
        {
            var searchResult = DirectorySearcherBuilder
                .Everywhere()
                .Criteria(Criteria.Create(approverGuid))
                .Build()
                .GetFirstSearchResult();

            if (searchResult != null)
            {
                return AdmObjectBinder.BindToObject(searchResult, null, false);
            }

            return null;
        }
    }
}
