/*
 * Exchange 2010 form of the remote PowerShell API. The parameterless constructor wires an
 * on-premises executor factory for Exchange 2010, a reference converter that resolves by SID or
 * SID-history name, and the shared credential provider. The internal constructor takes those three
 * parts as arguments. Mailbox creation and mobile-device listing use Exchange 2010 command
 * variants.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// PowerShell API for Exchange 2010.
	/// </summary>
	internal class Exchange2010PowerShellApi : RemotePowerShellApi
	{
		#region Constructor

		public Exchange2010PowerShellApi() :
			this(new OnPremisePowerShellCommandExecutorFactory(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010),
				new OnPremiseAdmObjectReferenceConverterFactory(ObjectNameType.SidOrSidHistoryName, ExchangeOperationCredentialProvider.Instance),
				ExchangeOperationCredentialProvider.Instance)
		{
		}

		internal Exchange2010PowerShellApi(IPowerShellCommandExecutorFactory executorFactory,
			IAdmObjectReferenceConverterFactory objectRefConverterFactory,
			IExchangeOperationCredentialProvider credentialProvider) :
			base(executorFactory, objectRefConverterFactory, credentialProvider)
		{
		}

		#endregion

		#region IExchangeApi Members

		public override string Name
		{
			get { return "Exchange 2010 PowerShell API"; }
		}

		#endregion

		#region Overrides

		protected override ADM_EXCHANGE_VERSION ExchangeVersion
		{
			get { return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010; }
		}


		/// <summary>
		/// The mailbox is enabled with Force first. If the remote error reports Force as an invalid
		/// parameter, the same command is rerun without Force. Any other remote error is rethrown
		/// unchanged.
		/// </summary>
		protected override void ExecuteOperation(CreateMailboxOperation operation, ExecuteCommandContext context)
		{
			EnableMailboxCommand command = CreateEnableMailboxCommand(operation);
			try
			{
				command.Force = true;
				ExecutePSCommand(command, context);
			}
			catch (RemoteException ex)
			{
				if (PowerShellHelper.IsInvalidParameterException(ex.SerializedRemoteException, "Force"))
				{
					command.Force = false;
					ExecutePSCommand(command, context);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Lists the recipient's devices with the ActiveSync statistics command, aimed at the
		/// recipient's identity and domain controller.
		/// </summary>
		protected override ReadOnlyCollection<MobileDeviceStatisticsPropertySet> GetMailboxMobileDevices(
			GetExchangeMobileDevicesOperation operation, ExecuteCommandContext context)
		{
			GetActiveSyncDeviceStatisticsCommand command = new GetActiveSyncDeviceStatisticsCommand(
				GetTargetObjectIdentity(operation.PureRecipient));
			command.DomainController = GetDomainControllerParameterValue(operation.PureRecipient);

			ExecutePSCommand(command, context);

			return command.GetResultObjects();
		}

		#endregion
	}
}
