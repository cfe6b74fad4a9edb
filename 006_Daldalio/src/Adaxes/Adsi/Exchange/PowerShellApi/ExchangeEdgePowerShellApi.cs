/*
 * Abstract PowerShell API shared by Exchange Edge versions; the Exchange version is fixed by the
 * subclass through the constructor. It changes three operations. Mobile devices come from the
 * mobile-device statistics command. Move requests get a large-item limit only when one is given.
 * Reading managed folder mailbox policies reports failure instead of throwing when the API raises
 * PowerlessExchangeApiException.
 */
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal abstract class ExchangeEdgePowerShellApi : RemotePowerShellApi
	{
		#region Fields

		/// <summary>
		/// Returned by ExchangeVersion; set once in the constructor.
		/// </summary>
		private readonly ADM_EXCHANGE_VERSION version;

		#endregion

		#region Constructor

		protected ExchangeEdgePowerShellApi(ADM_EXCHANGE_VERSION version,
			IPowerShellCommandExecutorFactory executorFactory,
			IAdmObjectReferenceConverterFactory objectRefConverterFactory,
			IExchangeOperationCredentialProvider credentialProvider) :
			base(executorFactory, objectRefConverterFactory, credentialProvider)
		{
			this.version = version;
		}

		#endregion

		#region IExchangeApi Members

		public override string Name
		{
			get { return "Exchange Edge PowerShell API"; }
		}


		#endregion

		#region Overrides

		protected override ADM_EXCHANGE_VERSION ExchangeVersion
		{
			get { return version; }
		}

		protected override ReadOnlyCollection<MobileDeviceStatisticsPropertySet> GetMailboxMobileDevices(
			GetExchangeMobileDevicesOperation operation, ExecuteCommandContext context)
		{
			GetMobileDeviceStatisticsCommand command = new GetMobileDeviceStatisticsCommand(
				GetTargetObjectIdentity(operation.PureRecipient));
			command.DomainController = GetDomainControllerParameterValue(operation.PureRecipient);

			ExecutePSCommand(command, context);

			return command.GetResultObjects();
		}

		/// <summary>
		/// LargeItemLimit is set only for positive values. Zero or a negative value leaves the
		/// parameter off the command.
		/// </summary>
		protected override NewMoveRequestCommand CreateNewMoveRequestPSCommand(CreateLocalMoveMailboxRequestOperation operation)
		{
			NewMoveRequestCommand command = base.CreateNewMoveRequestPSCommand(operation);

			if (operation.LargeItemLimit > 0)
			{
				command.LargeItemLimit = operation.LargeItemLimit;
			}

			return command;
		}

		/// <summary>
		/// PowerlessExchangeApiException becomes a false result; other exceptions still propagate.
		/// </summary>
		protected override bool TryExecuteOperation(GetManagedFolderMailboxPoliciesOperation operation)
		{
			try
			{
				return base.TryExecuteOperation(operation);
			}
			catch (PowerlessExchangeApiException)
			{
				return false;
			}
		}

		#endregion
	}
}
