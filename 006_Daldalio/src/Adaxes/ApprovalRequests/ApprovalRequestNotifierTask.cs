/*
 * Checks pending approval requests under a given object and sends notifications only to approvers
 * who have not been notified yet. Execute searches the subtree for pending adm-ApprovalRequest
 * objects, binds each one, and fetches its requestor and target object; both come back as null
 * when the lookup fails with either of two COM codes. GetNewApprovers compares the request's
 * current approvers against the GUIDs stored in adm-NotifiedApproversGuid. A request is skipped
 * when no new approvers result or when the SMTP server check throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public class ApprovalRequestNotifierTask : CrossServiceSyncTask
    {
        public ApprovalRequestNotifierTask(IAdmObject admObject)
            : base(admObject)
        {
        }

        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

        public override void Execute()
        {
            var searcher =
                DirectorySearcherBuilder.Default(AdmObject.ObjectInfo.Path)
                    .Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                    .AddPropertiesToLoad("adm-NotifiedApproversGuid")
                    .Criteria(
                        Criteria.Create(
                            "adm-ApprovalState",
                            new[] { (int)ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING },
                            "adm-ApprovalRequest"))
                    .Build();

            foreach (var searchResult in searcher)
            {
                // Each result is bound without a client context; the requestor and target may be
                // null below.
                IAdmApprovalRequest request = (IAdmApprovalRequest)AdmObjectBinder.BindToObject(searchResult, null, false);
                IAdmObject requestor = GetRequestor(request);
                IAdmTop targetObject = GetTargetObject(request);
                IAdmApprovers newApprovers = GetNewApprovers(request, requestor, targetObject);

                // Skips the request without notifying anyone.
                if (newApprovers.Count == 0)
                {
                    continue;
                }

                try
                {
                    // Runs once per request that has new approvers; any exception from the check
                    // skips only that request, and the loop moves on.
                    MailerFactory.Instance.Create().ThrowIfSmtpServerNotSpecified();
                }
                catch
                {
                    continue;
                }

                ApprovalRequestsCommandProcessor.NotifyApprovers(request, requestor, newApprovers);
            }
        }

        public override DateTime CalculateNextExecutionTime()
        {
            // A fixed value one second past DateTime.MinValue, independent of the current time.
            return DateTime.MinValue + TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Returns an empty collection when adm-NotifiedApproversGuid is missing or empty, so a
        /// request with no stored notified list yields no new approvers. For example, if A and B
        /// are stored and the approvers are A, B and C, the result is C.
        /// </summary>
        private static IAdmApprovers GetNewApprovers(IAdmApprovalRequest request, IAdmTop requestor, IAdmTop targetObject)
        {
            var newApprovers = new ApproverCollection();

            // GetApproversEx receives the requestor and the target even when they are null.
            var allApprovers = ((IAdmRequestApproversInfo2)request.GetApproversInfo()).GetApproversEx(requestor, targetObject);
            var notifiedApproversGuids = AdsiHelper.GetAttributeValues<byte[]>((IAdmObject)request, "adm-NotifiedApproversGuid", false);

            if (notifiedApproversGuids.IsNullOrEmpty())
            {
                return newApprovers;
            }

            var notifiedGuids = new HashSet<Guid>();

            foreach (var guidBytes in notifiedApproversGuids)
            {
                // new Guid(byte[]) throws ArgumentException for a value that is not 16 bytes long.
                // All-zero GUIDs are skipped and never match.
                var guid = new Guid(guidBytes);
                if (guid != Guid.Empty)
                {
                    notifiedGuids.Add(guid);
                }
            }

            foreach (IAdmObject approver in allApprovers)
            {
                if (!notifiedGuids.Contains(approver.ObjectInfo.ObjectGuid))
                {
                    newApprovers.Add(approver);
                }
            }

            return newApprovers;
        }

        private static IAdmTop GetTargetObject(IAdmApprovalRequest request)
        {
            // Only the two COM error codes listed below become null. Other COM errors and other
            // exceptions propagate out of Execute and stop processing of the remaining requests.
            try
            {
                return request.TargetObject;
            }
            catch (COMException e)
            {
                // PropertyNotFound // ObjectNotFound
                if (e.ErrorCode == -2147463155 || e.ErrorCode == ComHresult.FromWin32(8240))
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        private static IAdmObject GetRequestor(IAdmApprovalRequest request)
        {
            try
            {
                // Handles errors the same way as GetTargetObject: the two listed codes give null
                // and every other error propagates.
                return (IAdmObject)request.Requestor;
            }
            catch (COMException e)
            {
                // PropertyNotFound // ObjectNotFound
                if (e.ErrorCode == -2147463155 || e.ErrorCode == ComHresult.FromWin32(8240))
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
