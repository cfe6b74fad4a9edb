/*
 * Wraps one approval-request directory object so the web layer can approve, deny or cancel it and
 * notify its approvers, with COM failures returned as results instead of thrown. Approve, Deny and
 * Cancel all pass through LaunchRequestOperation, which casts the wrapped object to
 * IAdmApprovalRequest and calls the matching method. NotifyApprovers first checks the service's
 * mail settings through the shared wrapper context, then uses the IAdmApprovalRequest2 interface.
 * Success is an OperationResult with no exception. A COMException becomes a failed result after
 * Context.AdsiConvert normalizes it.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Notifications;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;



namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public interface IAdmApprovalRequestWrapper : IAdmTopWrapper
    {
        OperationResult Approve();

        OperationResult Deny(string reason);

        OperationResult Cancel(string reason);

        Task<OperationResult> NotifyApprovers();
    }

    public class AdmApprovalRequestWrapper : AdmTopWrapper, IAdmApprovalRequestWrapper
    {
        /// <summary>
        /// Selects which COM call LaunchRequestOperation makes, so the three public operations
        /// share one try/catch and one way of converting errors.
        /// </summary>
        private enum ApprovalRequestOperationType
        {
            Approve,
            Deny,
            Cancel
        }

        public AdmApprovalRequestWrapper(
            IAdmTop admTop,
            AdmTopWrapperContext context)
            : base(admTop, context)
        {
        }

        public OperationResult Approve()
        {
            return LaunchRequestOperation(ApprovalRequestOperationType.Approve);
        }

        public OperationResult Deny(string reason)
        {
            return LaunchRequestOperation(ApprovalRequestOperationType.Deny, reason);
        }

        public OperationResult Cancel(string reason)
        {
            return LaunchRequestOperation(ApprovalRequestOperationType.Cancel, reason);
        }

        public async Task<OperationResult> NotifyApprovers()
        {
            // This cast runs outside the try block, so a wrapped object that lacks
            // IAdmApprovalRequest2 throws InvalidCastException to the caller instead of becoming a
            // failed result.
            var admApprovalRequest = (IAdmApprovalRequest2) GetWrappedObject();

            // Check SMTP settings present
            if (!await IsSmtpServerSpecified())
            {
                // The error names the service host by its DNS name, and NotifyApprovers is never
                // called in this case.
                return new OperationResult(
                    new Exception(string.Format(
                    Strings.ErrorEmailSettingsNotConfiguredTemplate_srv,
                    Context.Service.DnsHostName)));
            }

            try
            {
                admApprovalRequest.NotifyApprovers();
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult();
        }

        /// <summary>
        /// Only COMException is caught. Other exceptions, including a failed cast to
        /// IAdmApprovalRequest, reach the caller. Approve ignores reason, which stays null.
        /// </summary>
        private OperationResult LaunchRequestOperation(ApprovalRequestOperationType operationType, string reason = null)
        {
            try
            {
                var admApprovalRequest = (IAdmApprovalRequest)GetWrappedObject();
                switch (operationType)
                {
                    case ApprovalRequestOperationType.Approve:
                        admApprovalRequest.Approve();
                        break;
                    case ApprovalRequestOperationType.Deny:
                        admApprovalRequest.Deny(reason);
                        break;
                    case ApprovalRequestOperationType.Cancel:
                        admApprovalRequest.Cancel(reason);
                        break;
                }
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult();
        }

        /// <summary>
        /// Any failure while reading the service options, such as a failed lookup or cast, counts
        /// as "configured", so NotifyApprovers goes ahead and the COM call reports its own error.
        /// </summary>
        private async Task<bool> IsSmtpServerSpecified()
        {
            try
            {
                return ((IAdmServiceSettingsWrapper)await Context.ObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ServiceOptions)).IsMailSettingsConfigured;
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
