/*
 * Routes Exchange operations by their concrete runtime type to per-operation virtual handlers that
 * subclasses override for the environment they work with. A caller passes any ExchangeOperation to
 * the public TryExecuteOperation, which tests it against each known operation type in turn and
 * forwards it to the matching protected overload. Every overload here returns false without doing
 * anything, so an API reports success only for operations its subclass overrides. The converter
 * factory and credential provider given at construction are kept for the instance's lifetime and
 * exposed to subclasses, and the factory also backs the two translator helpers. A static helper
 * builds exceptions that join a description with an inner error's message and keep that error's
 * kind or HRESULT.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>Defines an abstract Exchange API which itself interacts with some Exchange environment.</summary>
    internal abstract class ExchangeApi : IDisposable
    {
        /// <summary>Gets Exchange API name.</summary>
        public abstract string Name { get; }

        /// <summary>
        /// Both dependencies are stored exactly as given and the constructor does not check them
        /// for null, so a null factory only shows up when one of the translator helpers runs, and a
        /// null provider only where a subclass reads CredentialProvider.
        /// </summary>
        protected ExchangeApi(
            IAdmObjectReferenceConverterFactory objectRefConverterFactory,
            IExchangeOperationCredentialProvider credentialProvider)
        {
            this.objectRefConverterFactory = objectRefConverterFactory;
            this.credentialProvider = credentialProvider;
        }
        #region IDisposable members
        /// <summary>Finalizes this exchange API and releases any resources used.</summary>
        public void Dispose()
        {
            // Runs the subclass cleanup with disposing set to true, then tells the garbage
            // collector not to finalize this instance, since its resources have now been released
            // explicitly.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gives subclass handlers the credential provider passed to the constructor; the base
        /// class itself never reads it.
        /// </summary>
        protected IExchangeOperationCredentialProvider CredentialProvider
        {
            get
            {
                return credentialProvider;
            }
        }

        #endregion

        /// <summary>
        /// Exposes the injected factory to subclasses; the two translator helpers below call this
        /// same instance.
        /// </summary>
        protected IAdmObjectReferenceConverterFactory ObjectReferenceConverterFactory
        {
            get
            {
                return objectRefConverterFactory;
            }
        }

        /// <summary>
        /// Picks the protected overload that matches the operation's runtime type and returns that
        /// overload's result. The casts are tried in the order written and the first one that
        /// succeeds wins, so an operation whose class derives from another listed type goes to
        /// whichever of the two is tested first. A null operation fails every cast and, like any
        /// type not listed, ends in NotSupportedException rather than false; a false result
        /// therefore always comes from a matched overload.
        /// </summary>
        public bool TryExecuteOperation(ExchangeOperation operation)
        {
            CreateMailboxOperation createMailboxOperation = operation as CreateMailboxOperation;
            if (createMailboxOperation != null)
            {
                return TryExecuteOperation(createMailboxOperation);
            }

            DeleteMailboxOperation deleteMailboxOperation = operation as DeleteMailboxOperation;
            if (deleteMailboxOperation != null)
            {
                return TryExecuteOperation(deleteMailboxOperation);
            }

            MailEnableOperation mailEnableOperation = operation as MailEnableOperation;
            if (mailEnableOperation != null)
            {
                return TryExecuteOperation(mailEnableOperation);
            }

            MailDisableOperation mailDisableOperation = operation as MailDisableOperation;
            if (mailDisableOperation != null)
            {
                return TryExecuteOperation(mailDisableOperation);
            }

            CreateLocalMoveMailboxRequestOperation createLocalMailboxMoveRequestOperation = operation as CreateLocalMoveMailboxRequestOperation;
            if (createLocalMailboxMoveRequestOperation != null)
            {
                return TryExecuteOperation(createLocalMailboxMoveRequestOperation);
            }

            CreateMoveMailboxToM365RequestOperation createMailboxMoveToM365RequestOperation = operation as CreateMoveMailboxToM365RequestOperation;
            if (createMailboxMoveToM365RequestOperation != null)
            {
                return TryExecuteOperation(createMailboxMoveToM365RequestOperation);
            }

            CreateMoveMailboxFromM365RequestOperation createMailboxMoveFromM365RequestOperation = operation as CreateMoveMailboxFromM365RequestOperation;
            if (createMailboxMoveFromM365RequestOperation != null)
            {
                return TryExecuteOperation(createMailboxMoveFromM365RequestOperation);
            }

            GetMoveMailboxRequestInfoOperation getMailboxMoveRequestInfo = operation as GetMoveMailboxRequestInfoOperation;
            if (getMailboxMoveRequestInfo != null)
            {
                return TryExecuteOperation(getMailboxMoveRequestInfo);
            }

            DeleteMoveMailboxRequestOperation deleteMailboxMoveRequestOperation = operation as DeleteMoveMailboxRequestOperation;
            if (deleteMailboxMoveRequestOperation != null)
            {
                return TryExecuteOperation(deleteMailboxMoveRequestOperation);
            }

            CreateMailboxExportRequestOperation createMailboxExportRequestOperation = operation as CreateMailboxExportRequestOperation;
            if (createMailboxExportRequestOperation != null)
            {
                return TryExecuteOperation(createMailboxExportRequestOperation);
            }

            GetMailboxExportRequestStatusOperation getMailboxExportRequestStatusOperation = operation as GetMailboxExportRequestStatusOperation;
            if (getMailboxExportRequestStatusOperation != null)
            {
                return TryExecuteOperation(getMailboxExportRequestStatusOperation);
            }

            DeleteMailboxExportRequestOperation deleteMailboxExportRequestOperation = operation as DeleteMailboxExportRequestOperation;
            if (deleteMailboxExportRequestOperation != null)
            {
                return TryExecuteOperation(deleteMailboxExportRequestOperation);
            }

            GetMailParametersOperation getMailParametersOperation = operation as GetMailParametersOperation;
            if (getMailParametersOperation != null)
            {
                return TryExecuteOperation(getMailParametersOperation);
            }

            GetExchangeMobileDevicesOperation getMobileDevicesOperation = operation as GetExchangeMobileDevicesOperation;
            if (getMobileDevicesOperation != null)
            {
                return TryExecuteOperation(getMobileDevicesOperation);
            }

            GetExchangeAutoMappingsOperation getAutoMappingsOperation = operation as GetExchangeAutoMappingsOperation;
            if (getAutoMappingsOperation != null)
            {
                return TryExecuteOperation(getAutoMappingsOperation);
            }

            SetMailParametersOperation setMailParametersOperation = operation as SetMailParametersOperation;
            if (setMailParametersOperation != null)
            {
                return TryExecuteOperation(setMailParametersOperation);
            }

            GetUMDialPlansOperation getUMDialPlansOperation = operation as GetUMDialPlansOperation;
            if (getUMDialPlansOperation != null)
            {
                return TryExecuteOperation(getUMDialPlansOperation);
            }

            GetManagedFolderMailboxPoliciesOperation getManagedFolderMailboxPoliciesOperation = operation as GetManagedFolderMailboxPoliciesOperation;
            if (getManagedFolderMailboxPoliciesOperation != null)
            {
                return TryExecuteOperation(getManagedFolderMailboxPoliciesOperation);
            }

            GetSharingPoliciesOperation getSharingPoliciesOperation = operation as GetSharingPoliciesOperation;
            if (getSharingPoliciesOperation != null)
            {
                return TryExecuteOperation(getSharingPoliciesOperation);
            }

            GetOwaMailboxPoliciesOperation getOwaMailboxPoliciesOperation = operation as GetOwaMailboxPoliciesOperation;
            if (getOwaMailboxPoliciesOperation != null)
            {
                return TryExecuteOperation(getOwaMailboxPoliciesOperation);
            }

            GetMobileDevicesMailboxPoliciesOperation getMobileDevicesMailboxPoliciesOperation = operation as GetMobileDevicesMailboxPoliciesOperation;
            if (getMobileDevicesMailboxPoliciesOperation != null)
            {
                return TryExecuteOperation(getMobileDevicesMailboxPoliciesOperation);
            }

            GetUMMailboxPoliciesOperation getUmMailboxPoliciesOperation = operation as GetUMMailboxPoliciesOperation;
            if (getUmMailboxPoliciesOperation != null)
            {
                return TryExecuteOperation(getUmMailboxPoliciesOperation);
            }

            GetRoleAssignmentPoliciesOperation getRoleAssignmentPoliciesOperation = operation as GetRoleAssignmentPoliciesOperation;
            if (getRoleAssignmentPoliciesOperation != null)
            {
                return TryExecuteOperation(getRoleAssignmentPoliciesOperation);
            }

            GetAddressBookPoliciesOperation getAddressBookPoliciesOperation = operation as GetAddressBookPoliciesOperation;
            if (getAddressBookPoliciesOperation != null)
            {
                return TryExecuteOperation(getAddressBookPoliciesOperation);
            }

            GetRetentionPoliciesOperation getRetentionPoliciesOperation = operation as GetRetentionPoliciesOperation;
            if (getRetentionPoliciesOperation != null)
            {
                return TryExecuteOperation(getRetentionPoliciesOperation);
            }

            HasOrganizationHybridConfigurationOperation hasOrganizationHybridConfigOperation =
                operation as HasOrganizationHybridConfigurationOperation;
            if (hasOrganizationHybridConfigOperation != null)
            {
                return TryExecuteOperation(hasOrganizationHybridConfigOperation);
            }

            EnableRemoteMailboxOperation enableRemoteMailboxOperation = operation as EnableRemoteMailboxOperation;
            if (enableRemoteMailboxOperation != null)
            {
                return TryExecuteOperation(enableRemoteMailboxOperation);
            }

            DisableRemoteMailboxOperation disableRemoteMailboxOperation = operation as DisableRemoteMailboxOperation;
            if (disableRemoteMailboxOperation != null)
            {
                return TryExecuteOperation(disableRemoteMailboxOperation);
            }

            CancelMeetingsExchangeOperation cancelMeetingsOperation = operation as CancelMeetingsExchangeOperation;
            if (cancelMeetingsOperation != null)
            {
                return TryExecuteOperation(cancelMeetingsOperation);
            }

            ConvertMailboxExchangeOperation convertMailboxOperation = operation as
                ConvertMailboxExchangeOperation;
            if (convertMailboxOperation != null)
            {
                return TryExecuteOperation(convertMailboxOperation);
            }

            CreateLinkedMailboxExchangeOperation createLinkedMailboxOperation = operation as
                CreateLinkedMailboxExchangeOperation;
            if (createLinkedMailboxOperation != null)
            {
                return TryExecuteOperation(createLinkedMailboxOperation);
            }

            SynchronizeSendAsToExchangeOnlineOperation synchronizeSendAsOperation = operation as
                SynchronizeSendAsToExchangeOnlineOperation;
            if (synchronizeSendAsOperation != null)
            {
                return TryExecuteOperation(synchronizeSendAsOperation);
            }

            CreateResourceMailboxOperation createResourceMailboxOperation = operation as CreateResourceMailboxOperation;
            if (createResourceMailboxOperation != null)
            {
                return TryExecuteOperation(createResourceMailboxOperation);
            }

            // Reached for null and for any operation type without a branch above; a new operation
            // type needs both a branch here and a matching virtual overload below, or passing it
            // in will throw.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asks the factory for the object reference converter bound to this target operation. The
        /// factory is asked again on every call, so a subclass that needs one converter for several
        /// steps should keep the returned value.
        /// </summary>
        protected IAdmObjectReferenceConverter CreateObjectIdNameTranslator(TargetObjectExchangeOperation operation)
        {
            return objectRefConverterFactory.CreateObjectReferenceProvider(operation);
        }

        /// <summary>
        /// Same pattern as CreateObjectIdNameTranslator, but requests the factory's principal
        /// reference converter for the operation, keeping principal references separate from target
        /// object references.
        /// </summary>
        protected IAdmObjectReferenceConverter CreatePrincipalIdNameTranslator(TargetObjectExchangeOperation operation)
        {
            return objectRefConverterFactory.CreatePrincipalReferenceProvider(operation);
        }

        #region OperationExecution
        /// <summary>
        /// Each overload in this region is a default that does nothing and returns false; a
        /// subclass overrides only the operations its Exchange environment supports, and the public
        /// dispatcher then returns that override's result unchanged.
        /// </summary>
        protected virtual bool TryExecuteOperation(CreateResourceMailboxOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CreateMailboxOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(DeleteMailboxOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(MailEnableOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(MailDisableOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CreateLocalMoveMailboxRequestOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CreateMoveMailboxToM365RequestOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CreateMoveMailboxFromM365RequestOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetMoveMailboxRequestInfoOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(DeleteMoveMailboxRequestOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CreateMailboxExportRequestOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetMailboxExportRequestStatusOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(DeleteMailboxExportRequestOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetMailParametersOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetExchangeMobileDevicesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetExchangeAutoMappingsOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(SetMailParametersOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetUMDialPlansOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetManagedFolderMailboxPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetSharingPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetOwaMailboxPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetMobileDevicesMailboxPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetUMMailboxPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetRoleAssignmentPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetAddressBookPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(GetRetentionPoliciesOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(HasOrganizationHybridConfigurationOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(EnableRemoteMailboxOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(DisableRemoteMailboxOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CancelMeetingsExchangeOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(ConvertMailboxExchangeOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(CreateLinkedMailboxExchangeOperation operation)
        {
            return false;
        }

        protected virtual bool TryExecuteOperation(SynchronizeSendAsToExchangeOnlineOperation operation)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Cleanup hook for subclasses; the public Dispose calls it with true. The base class holds
        /// nothing of its own to free here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Builds the exception for a failed parameter read while keeping the kind of the inner
        /// error. The message joins the description and the inner message with a single space: a
        /// description "Unable to read the mailbox." and an inner message "Access is denied." give
        /// "Unable to read the mailbox. Access is denied.". innerException must not be null,
        /// because its Message is read before any type check.
        /// </summary>
        internal static DirectoryComException CreateGetParameterException(string generalDescription, Exception innerException)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(generalDescription);
            builder.Append(" ");
            builder.Append(innerException.Message);

            // A PowerlessExchangeApiException is rebuilt as the same type with the joined message,
            // so callers can still catch it separately; because the method returns
            // DirectoryComException, that type must derive from it.
            if (innerException is PowerlessExchangeApiException)
            {
                return new PowerlessExchangeApiException(builder.ToString());
            }

            // Any other inner error becomes a plain DirectoryComException that carries the HRESULT
            // ExceptionHelper takes from the inner exception, so the original failure's error code
            // travels with the new message.
            int hResult = ExceptionHelper.ExtractHResult(innerException);
            return new DirectoryComException(builder.ToString(), hResult);
        }

        #region Private fields

        /// <summary>
        /// Set once in the constructor and read-only afterwards; every operation run through this
        /// instance shares the same factory and provider.
        /// </summary>
        private readonly IAdmObjectReferenceConverterFactory objectRefConverterFactory;
        private readonly IExchangeOperationCredentialProvider credentialProvider;

        #endregion
    }
}
