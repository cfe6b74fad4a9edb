/*
 * Exchange 2013 flavour of the remote PowerShell API. The default constructor wires a 2013 command
 * executor factory, an on-premises converter factory that treats object identifiers as user
 * principal names, and the shared credential provider. The overrides add the large-item limit to
 * local move requests and report a managed-folder policy query as not executed when the API throws
 * PowerlessExchangeApiException.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	using System.Management.Automation;
	using System.Management.Automation.Runspaces;
	using System.Resources;
	using System.Security;

	using Daldalio.Adaxes.Adsi.Exchange.Operations;
	using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
	using Daldalio.Adaxes.Adsi.PowerShell;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Utils;

	//*******************************************************************
    // Exchange2013PowerShellApi
    //*******************************************************************

    internal class Exchange2013PowerShellApi : RemotePowerShellApi
    {
        #region Constructors

        /// <summary>
        /// UserPrincipal becomes the source name type that ObjectReferenceConverter translates to
        /// GUIDs.
        /// </summary>
        public Exchange2013PowerShellApi()
            : this(new OnPremiseRemotePowerShellCommandExecutorFactory(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013),
                   new OnPremiseAdmObjectReferenceConverterFactory(ObjectNameType.UserPrincipal),
                   ExchangeOperationCredentialProvider.Instance)
        {
        }

        /// <summary>
        /// Lets other executor factories, converter factories and credential providers be supplied
        /// in place of the defaults.
        /// </summary>
        internal Exchange2013PowerShellApi(IPowerShellCommandExecutorFactory executorFactory,
                                           IAdmObjectReferenceConverterFactory objectReferenceConverterFactory,
                                           IExchangeOperationCredentialProvider credentialProvider)
                : base(executorFactory, objectReferenceConverterFactory, credentialProvider)
        {
        }
        #endregion

		#region Public

		/// <summary>
        /// Gets the name of the API for representation purposes.
        /// </summary>
        public override string Name
        {
            get { return "Exchange 2013 PowerShell API"; }
        }

		/// <summary>
		/// Gets the version of Exchange API where implemented.
		/// </summary>
		protected override ADM_EXCHANGE_VERSION ExchangeVersion
		{
			get { return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013; }
		}
		#endregion

		#region Protected

		protected override NewMoveRequestCommand CreateNewMoveRequestPSCommand(CreateLocalMoveMailboxRequestOperation operation)
        {
            NewMoveRequestCommand command = base.CreateNewMoveRequestPSCommand(operation);
            // A limit of zero or less leaves the parameter unset, so the cmdlet's own default
            // applies.
            if (operation.LargeItemLimit > 0)
            {
                command.LargeItemLimit = operation.LargeItemLimit;
            }
            return command;
        }

        protected override bool TryExecuteOperation(GetManagedFolderMailboxPoliciesOperation operation)
        {
            // The underlying cmdlet may be unavailable on this Exchange version; treat that as "not executed".
            try
            {
                return base.TryExecuteOperation(operation);
            }
            catch (PowerlessExchangeApiException plex)
            {
                // Only PowerlessExchangeApiException is turned into false; every other exception
                // still reaches the caller.
                return false;
            }
        }
        #endregion
    }
}
