/*
 * Changes a user's own password as a protectable operation. Execute packs the authentication
 * parameters, the new password and the security question parameters into
 * SelfChangePasswordParameters, awaits ISelfChangePasswordOps.ChangePasswordAsync and keeps the
 * returned OperationResult. A failed result is turned into an exception by BuildException, which
 * maps known failures to ProtectableOperationFailedException with an error source and passes
 * others through. ProtectionKeys supplies the user name and, when a password was given, its hash
 * as protection keys.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Executes password change on behalf of user.
    /// </summary>
    public class SelfChangePasswordOperation : ProtectableOperation
    {
        /// <summary>
        /// These values are matched in BuildException against the HResult of DirectoryComException
        /// and InvalidDomainException; the Win32 code is compared only after conversion by
        /// ComHresult.FromWin32.
        /// </summary>
        private const int InvalidUserObjectHResult = unchecked((int)0x80005002);
        private const int InvalidDomainObjectHResult = unchecked((int)0x80005001);
        private const int ConstraintViolationWin32Error = 8239;

        private readonly string newPassword;
        private readonly ISelfChangePasswordOps changePasswordOps;
        /// <summary>
        /// Set only by Execute, so it stays null until a change has been awaited.
        /// </summary>
        private OperationResult operationResult;
        private SecurityQuestionParameters securityQuestionParameters;

        public SelfChangePasswordOperation(
            AuthenticationParameters authenticationParameters, 
            BruteForceProtectionParameters bruteForceProtectionParameters,
            string newPassword, 
            ExecutionContext executionContext, 
            IResourceProvider resourceProvider,
            ISelfChangePasswordOps changePasswordOps)
            : base(authenticationParameters, bruteForceProtectionParameters, executionContext, resourceProvider)
        {
            if (changePasswordOps == null)
                throw new ArgumentNullException("changePasswordOps");

            this.changePasswordOps = changePasswordOps;
            this.newPassword = newPassword;
        }

        public override IList<string> ProtectionKeys
        {
            get
            {
                // The user name always comes first; a second key is added only for a non-empty
                // password, so the read-only result has one or two entries.
                var keys = new List<string>(1);
                keys.Add(AuthenticationParameters.Username);

                // We should exclude empty password from protection keys because on the client-side
                // password can be sent as empty if security questions are configured as an alternative to the password
                if (!string.IsNullOrEmpty(AuthenticationParameters.Password))
                {
                    keys.Add(CalculateHash(AuthenticationParameters.Password));   
                }

                return keys.AsReadOnly();
            }
        }

        public override SecurityQuestionParameters SecurityQuestionParameters
        {
            get
            {
                // The default is created whenever the field is null, even after a null was set, so
                // Execute never passes null; with nothing set it is
                // SecurityQuestionParameters(null, null).
                if (securityQuestionParameters == null)
                {
                    securityQuestionParameters = new SecurityQuestionParameters(null, null);
                }

                return securityQuestionParameters;
            }
            set
            {
                securityQuestionParameters = value;
            }
        }

        public override async Task Execute()
        {
            var parameters = new SelfChangePasswordParameters(
                AuthenticationParameters,
                newPassword,
                SecurityQuestionParameters);

            // Stored before any check so OperationResult can still be read when an exception
            // follows.
            operationResult = await changePasswordOps.ChangePasswordAsync(parameters);
            if (operationResult.ResultType == OperationResultType.Success)
                return;

            // If a failed result carries no exception, BuildException returns null and Execute
            // completes normally; callers must then inspect OperationResult.ResultType.
            var exception = BuildException(operationResult.Exception);
            if (exception != null)
                throw exception;
        }

        public OperationResult OperationResult
        {
            get { return operationResult; }
        }

        /// <summary>
        /// Order matters: a wrong security answer is mapped to the SecurityQuestionAnswer source
        /// before the generic-message setting is checked, so that setting hides the details of
        /// every other failure but not this one.
        /// </summary>
        private Exception BuildException(Exception exception)
        {
            if (exception == null)
                return null;

            var invalidSecurityAnswerException = exception as InvalidSecurityAnswerException;
            if (invalidSecurityAnswerException != null)
            {
                return new ProtectableOperationFailedException(
                    invalidSecurityAnswerException.Message,
                    ProtectableOperationErrorSource.SecurityQuestionAnswer);
            }

            var bruteForceProtectionSettings = ExecutionContext.ActiveConfiguration.SignInBruteForceProtectionSettings;
            // Both flags must be true; for example, Enabled with ShowGenericErrorMessageEnabled
            // false falls through to the specific mappings below.
            if (bruteForceProtectionSettings.Enabled && bruteForceProtectionSettings.ShowGenericErrorMessageEnabled)
            {
                return new ProtectableOperationFailedException(
                    ResourceProvider.GetString("SignIn.GenericChangePwdError_Srv"),
                    ProtectableOperationErrorSource.Operation);
            }

            var exc = exception as DirectoryComException;
            if (exc != null)
            {
                // Both recognised codes keep the directory message but mark the source as
                // Operation; other DirectoryComException codes fall through and are returned
                // unchanged.
                if (exc.HResult == InvalidUserObjectHResult)
                {
                    return new ProtectableOperationFailedException(
                        exc.Message,
                        ProtectableOperationErrorSource.Operation);
                }

                if (exc.HResult == ComHresult.FromWin32(ConstraintViolationWin32Error))
                {
                    return new ProtectableOperationFailedException(
                        exc.Message, 
                        ProtectableOperationErrorSource.Operation);
                }
            }

            var invalidDomainException = exception as InvalidDomainException;
            if (invalidDomainException != null && invalidDomainException.HResult == InvalidDomainObjectHResult)
            {
                return new ProtectableOperationFailedException(
                    invalidDomainException.Message, 
                    ProtectableOperationErrorSource.Operation);
            }

            // An unrecognised exception is returned as it is, so Execute throws that same
            // exception object.
            return exception;
        }
    }
}
