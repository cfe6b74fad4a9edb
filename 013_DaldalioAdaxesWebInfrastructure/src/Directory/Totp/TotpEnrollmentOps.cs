/*
 * Exposes a directory object's TOTP enrollment operations to the web layer as an adapter
 * registered under ITotpEnrollmentOps. Each method first obtains the object as
 * IAdmTotpEnrollmentOps through GetAdmTopAsEnrollmentOpsSafe, then forwards the call. Enroll and
 * disenroll go through ExecuteTaskSafe and return a task of the operation result, while the other
 * methods return the underlying value directly.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Totp;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Totp
{
    [ServiceRegistration(typeof(ITotpEnrollmentOps))]
    public class TotpEnrollmentOps : BaseAdmTopAdapter<IAdmTop>, ITotpEnrollmentOps
    {
        public TotpEnrollmentOps(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        public TotpSetupParameters GenerateSetupParams()
        {
            // A new secret key is generated on each call, and its barcode URL, username and key
            // are copied into the setup parameters in that order.
            IAdmTotpSecretKeyInfo info = GetAdmTopAsEnrollmentOpsSafe().GenerateSecretKey();

            return  new TotpSetupParameters(info.BarcodeUrl, info.Username, info.SecretKey);
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn()
        {
            return GetAdmTopAsEnrollmentOpsSafe().GetApplicationsUserEnrolledIn();
        }

        public DateTime GetActivationTime(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg)
        {
            return GetAdmTopAsEnrollmentOpsSafe().GetActivationTime(applicationArg);
        }

        public bool VerifyOneTimePassword(ADM_TOTPENROLLMENTAPPLICATION_ENUM application,
            string oneTimePassword)
        {
            return GetAdmTopAsEnrollmentOpsSafe().VerifyOneTimePassword(application, oneTimePassword);
        }

        public bool PreCheckSecretKey(string secretKey, string oneTimePassword)
        {
            // Null or empty input is rejected before the directory object is obtained or called.
            ExceptionHelper.ThrowIfNullOrEmpty(secretKey, nameof(secretKey));
            ExceptionHelper.ThrowIfNullOrEmpty(oneTimePassword, nameof(oneTimePassword));

            return GetAdmTopAsEnrollmentOpsSafe().PreCheckSecretKey(secretKey, oneTimePassword);
        }

        /// <summary>
        /// Enrolls the user in the application with the given secret key, confirmed by a code from
        /// it; the outcome comes back as the operation result.
        /// </summary>
        public System.Threading.Tasks.Task<Web.Core.OperationExecution.OperationResult> EnrollTotp(
            ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string secretKey, string oneTimePassword)
        {
            // The interface is obtained outside the lambda, so any exception from getting it is
            // thrown before ExecuteTaskSafe runs. The string "IAdmTotpEnrollmentOps.EnrollTotp" is
            // passed to ExecuteTaskSafe as the operation's name.
            IAdmTotpEnrollmentOps ops = GetAdmTopAsEnrollmentOpsSafe();
            return ExecuteTaskSafe(() => ops.EnrollTotp(application, secretKey, oneTimePassword),
                nameof(IAdmTotpEnrollmentOps) + "." + nameof(IAdmTotpEnrollmentOps.EnrollTotp));
        }

        /// <summary>
        /// Removes the user's enrollment in the given applications; the outcome comes back as the
        /// operation result.
        /// </summary>
        public System.Threading.Tasks.Task<Web.Core.OperationExecution.OperationResult> DisenrollTotp(
            ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applications)
        {
            // Same pattern as EnrollTotp: the interface is obtained first, then only the disenroll
            // call runs inside ExecuteTaskSafe, labelled with its interface and method name.
            IAdmTotpEnrollmentOps ops = GetAdmTopAsEnrollmentOpsSafe();
            return ExecuteTaskSafe(() => ops.DisenrollTotp(applications),
                nameof(IAdmTotpEnrollmentOps) + "." + nameof(IAdmTotpEnrollmentOps.DisenrollTotp));
        }


        // Private methods

        private IAdmTotpEnrollmentOps GetAdmTopAsEnrollmentOpsSafe()
        {
            // Every public method goes through here, so the adaptee is requested as this interface
            // on each call. The ping method and the false flag are passed to GetAdapteeAs.
            return GetAdapteeAs<IAdmTotpEnrollmentOps>(x => x.PingIAdmTotpEnrollmentOps(), false);
        }
    }
}
