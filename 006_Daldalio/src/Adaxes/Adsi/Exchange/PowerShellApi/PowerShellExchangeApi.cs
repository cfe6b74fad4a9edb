/*
 * Runs Exchange recipient operations by building PowerShell command objects and executing them
 * through executors from a factory, for one Exchange version fixed by each subclass. Each public
 * TryExecuteOperation overload checks whether this API can handle the operation for its version
 * and organization location, and returns false if not. Otherwise it builds an
 * ExecuteCommandContext holding the operation and its credential, then runs the operation-specific
 * ExecuteOperation. Identity and domain-controller parameters are filled from the target object
 * just before execution. Nested types read and change mailbox and AD permissions through
 * PowerShell, and give mail-parameter builders and persisters access to this API.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// Subclasses supply ExchangeVersion, the mail-parameters adapter and the move-request
	/// operations; the shared checks and command execution here all key off ExchangeVersion.
	/// </summary>
	internal abstract class PowerShellExchangeApi : ExchangeApi
	{
		/// <summary>
		/// Set to null on dispose, which makes ExecutorFactory throw ObjectDisposedException.
		/// </summary>
		private IPowerShellCommandExecutorFactory executorFactory;

		protected PowerShellExchangeApi(IPowerShellCommandExecutorFactory executorFactory,
				IAdmObjectReferenceConverterFactory objectRefConverterFactory,
				IExchangeOperationCredentialProvider credentialProvider)
			: base(objectRefConverterFactory, credentialProvider)
		{
			this.executorFactory = executorFactory;
		}

		/// <summary>
		/// The version this API serves: compared against organization servers, database servers and
		/// recipient versions by every CanExecuteOperation check.
		/// </summary>
		protected abstract ADM_EXCHANGE_VERSION ExchangeVersion
		{
			get;
		}

		protected IPowerShellCommandExecutorFactory ExecutorFactory
		{
			get
			{
				// Reads the field once into a local so that the null check and the returned value
				// see the same reference, even if Dispose clears the field in between.
				IPowerShellCommandExecutorFactory factory = executorFactory;
				if (factory == null)
				{
					throw new ObjectDisposedException(GetType().FullName);
				}

				return factory;
			}
		}

		/// <summary>
		/// Called each time mail parameters are read or saved, so each operation gets a new adapter
		/// bound to its own context.
		/// </summary>
		protected abstract IMailParametersExchangeApiAdapter CreateMailParametersApiAdapter(ExecuteCommandContext context);

		protected override void Dispose(Boolean disposing)
		{
			// The base class is disposed first; the executor factory is released only on an
			// explicit Dispose, not from a finalizer.
			base.Dispose(disposing);

			if (disposing)
			{
				// Interlocked.Exchange swaps the field to null atomically, so two concurrent
				// Dispose calls cannot both dispose the factory. The factory is disposed only if
				// it implements IDisposable.
				IPowerShellCommandExecutorFactory factory = Interlocked.Exchange(ref executorFactory, null);
				(factory as IDisposable)?.Dispose();
			}
		}

		#region ExchangeApi Members

		#region CreateMailbox

		/// <summary>
		/// Returns false without side effects when this API cannot handle the operation, so the
		/// caller can try a different API.
		/// </summary>
		protected override Boolean TryExecuteOperation(CreateMailboxOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(CreateMailboxOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}
			// The database check applies only when a database was chosen. With no database, only
			// the common organization check applies and Enable-Mailbox runs without a Database
			// parameter.
			if (operation.StorageDatabase != null &&
				!ExchangeVersionHelper.AreMajorVersionEqual(operation.StorageDatabase.Server.Version, ExchangeVersion))
			{
				return false;
			}

			return true;
		}

		protected virtual void ExecuteOperation(CreateMailboxOperation operation, ExecuteCommandContext context)
		{
			// Kept as a separate, protected builder so subclasses can add parameters to the same
			// command before running it.
			EnableMailboxCommand psCommand = CreateEnableMailboxCommand(operation);
			ExecutePSCommand(psCommand, context);
		}

		protected EnableMailboxCommand CreateEnableMailboxCommand(CreateMailboxOperation operation)
		{
			EnableMailboxCommand psCommand = new EnableMailboxCommand();
			// Identity is the recipient's DN and DomainController is the preferred controller for
			// the recipient's server.
			AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);

			psCommand.Alias = operation.Alias;

			if (operation.StorageDatabase != null)
			{
				// The database is passed by its distinguished name.
				psCommand.Database = operation.StorageDatabase.DN.ToString();
			}

			return psCommand;
		}

		#endregion CreateMailbox

		#region DeleteMailbox

		protected override Boolean TryExecuteOperation(DeleteMailboxOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(DeleteMailboxOperation operation)
		{
			return CanExecuteOperationCommon(operation);
		}

		private void ExecuteOperation(DeleteMailboxOperation operation, ExecuteCommandContext context)
		{
			DisableMailboxCommand psCommand = new DisableMailboxCommand();
			AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);

			// Public folder mailboxes need the PublicFolder switch on the disable command; other
			// object classes use the plain form. The class name is compared ordinally, ignoring
			// case.
			string className = AdsiHelper.GetObjectClassName(operation.PureRecipient);
			if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-PublicFolderMailbox"))
			{
				psCommand.PublicFolder = true;
			}

			ExecutePSCommand(psCommand, context);
		}

		#endregion DeleteMailbox

		#region MailEnable

		protected override Boolean TryExecuteOperation(MailEnableOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(MailEnableOperation operation)
		{
			Boolean canExecute = CanExecuteOperationCommon(operation);
			if (!canExecute)
			{
				return false;
			}

			return true;
		}

		private void ExecuteOperation(MailEnableOperation operation, ExecuteCommandContext context)
		{
			EnableMailCommandBase psCommand;
			// The command type is chosen by recipient kind: groups first, then users, and
			// everything else is treated as a contact. Only users and contacts get an external
			// address.
			if (operation.PureRecipient is IAdmGroup)
			{
				psCommand = new EnableMailGroupCommand();
			}
			else if (operation.PureRecipient is IAdmUser)
			{
				// The external address is the address type and the address joined by a colon, with
				// the type first.
				psCommand = new EnableMailUserCommand { ExternalEmailAddress = operation.MailAddressType + ":" + operation.MailAddress };
			}
			else
			{
				psCommand = new EnableMailContactCommand { ExternalEmailAddress = operation.MailAddressType + ":" + operation.MailAddress };
			}

			AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);

			// Update Alias anyway since the operation has complete parameters set.
			psCommand.Alias = operation.Alias;
			ExecutePSCommand(psCommand, context);
		}

		#endregion MailEnable

		#region MailDisable

		protected override Boolean TryExecuteOperation(MailDisableOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(MailDisableOperation operation)
		{
			Boolean canExecute = CanExecuteOperationCommon(operation);
			if (!canExecute)
			{
				return false;
			}

			return true;
		}

		private void ExecuteOperation(MailDisableOperation operation, ExecuteCommandContext context)
		{
			DisableMailCommandBase psCommand;
			// Recipient kinds are tested in the same order as in MailEnable, so a recipient
			// enabled as a group, user or contact is disabled with the matching command.
			if (operation.PureRecipient is IAdmGroup)
			{
				psCommand = new DisableMailGroupCommand();
			}
			else if (operation.PureRecipient is IAdmUser)
			{
				psCommand = new DisableMailUserCommand();
			}
			else
			{
				psCommand = new DisableMailContactCommand();
			}

			AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);
			ExecutePSCommand(psCommand, context);
		}

		#endregion MailDisable

		#region GetMailParameters

		/// <summary>
		/// Sealed, so subclasses change how parameters are loaded through ExecuteOperation or
		/// CreateMailParametersApiAdapter, not through this entry point.
		/// </summary>
		protected sealed override Boolean TryExecuteOperation(GetMailParametersOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(GetMailParametersOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}

			// Recipients older than Exchange 2003 are never handled here.
			if (operation.RecipientVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003)
			{
				return false;
			}

			// Accepted when the recipient is not newer than this API, or is newer only within the
			// same major version. For example, a recipient on a later build of this API's major
			// version still passes, while a recipient on a newer major version returns false.
			return operation.RecipientVersion <= ExchangeVersion ||
				ExchangeVersionHelper.AreMajorVersionEqual(operation.RecipientVersion, ExchangeVersion);
		}

		protected virtual void ExecuteOperation(GetMailParametersOperation operation, ExecuteCommandContext context)
		{
			IMailParametersExchangeApiAdapter apiAdapter = CreateMailParametersApiAdapter(context);
			AdmExchangeMailParametersBuilder builder;
			// The builder is chosen by parameter type; mail-enabled groups are split again into
			// unified groups and ordinary groups.
			switch (operation.MailParametersType)
			{
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
					builder = new AdmExchangeMailboxParametersBuilder(operation, apiAdapter);
					break;
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
					builder = new AdmExchangeMailContactParametersBuilder(operation, apiAdapter);
					break;
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
					if (operation.RecipientInfo.RecipientType == ExchangeRecipientType.UnifiedGroup)
					{
						builder = new AdmExchangeUnifiedGroupParametersBuilder(operation, apiAdapter);
					}
					else
					{
						builder = new AdmExchangeMailGroupParametersBuilder(operation, apiAdapter);
					}
					break;
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
					builder = new AdmExchangeResourceMailboxParametersBuilder(operation, apiAdapter);
					break;
				default:
					// An unknown parameter type returns without setting MailParameters, while the
					// SetMailParameters path throws for the same case.
					return;
			}
			builder.BuildMailParameters();
			// Values just loaded are marked unmodified, so a later save of the same object sends
			// only what the caller changes afterwards.
			builder.MailParameters.MarkAllParametersAsUnmodified();
			operation.MailParameters = builder.MailParameters;
		}

		#endregion GetMailParameters

		#region SetMailParameters

		protected override Boolean TryExecuteOperation(SetMailParametersOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(SetMailParametersOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}

			if (operation.RecipientVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003)
			{
				return false;
			}

			// For Exchange 2003 recipients the rule is stricter than for reads: only an API for
			// exactly Exchange 2003 may write them.
			if (operation.RecipientVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003)
			{
				return ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003;
			}

			return operation.RecipientVersion <= ExchangeVersion ||
				ExchangeVersionHelper.AreMajorVersionEqual(operation.RecipientVersion, ExchangeVersion);
		}

		protected virtual void ExecuteOperation(SetMailParametersOperation operation, ExecuteCommandContext context)
		{
			IMailParametersExchangeApiAdapter apiAdapter = CreateMailParametersApiAdapter(context);
			// Split into two overloads so subclasses can reuse the persister choice with an
			// adapter they build themselves.
			ExecuteOperation(operation, apiAdapter);
		}

		protected virtual void ExecuteOperation(SetMailParametersOperation operation,
			IMailParametersExchangeApiAdapter apiAdapter)
		{
			AdmExchangeMailParametersPersister persister;
			// Mirrors the builder choice in GetMailParameters, so parameters are saved by the
			// persister that matches how they were loaded. Each persister resolves object
			// references through the shared AdmObjectReferenceResolver.
			switch (operation.MailParametersType)
			{
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
					persister = new AdmExchangeMailboxParametersPersister(operation,
						AdmObjectReferenceResolver.Instance, apiAdapter);
					break;
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
					persister = new AdmExchangeMailContactParametersPersister(operation,
						AdmObjectReferenceResolver.Instance, apiAdapter);
					break;
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
					if (operation.RecipientInfo.RecipientType == ExchangeRecipientType.UnifiedGroup)
					{
						persister = new AdmExchangeUnifiedGroupParametersPersister(operation,
							AdmObjectReferenceResolver.Instance, apiAdapter);
					}
					else
					{
						persister = new AdmExchangeMailGroupParametersPersister(operation,
							AdmObjectReferenceResolver.Instance, apiAdapter);
					}
					break;
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
					persister = new AdmExchangeResourceMailboxParametersPersister(operation,
						AdmObjectReferenceResolver.Instance, apiAdapter);
					break;
				default:
					// Unlike reads, saving an unknown parameter type fails with an exception
					// instead of silently doing nothing.
					throw new NotSupportedException();
			}

			// Persisters receive the operation, so they can see which parameters were changed
			// since loading.
			persister.SaveModifications();
		}

		#endregion SetMailParameters

		/// <summary>
		/// The cast requires the context's operation to target an object; any other
		/// ExchangeOperation throws InvalidCastException here.
		/// </summary>
		private IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(ExecuteCommandContext context)
		{
			return ObjectReferenceConverterFactory.CreatePrincipalReferenceProvider(
				(TargetObjectExchangeOperation)context.ExchangeOperation);
		}

		#region CreateLocalMoveMailboxRequest

		protected sealed override Boolean TryExecuteOperation(CreateLocalMoveMailboxRequestOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private Boolean CanExecuteOperation(CreateLocalMoveMailboxRequestOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}
			// Check that target databases MAJOR version is supported.
			ADM_EXCHANGE_VERSION maxVersion = 0;
			// Both target databases are optional. The higher of their server versions is kept, and
			// if neither is given maxVersion stays 0 when the major version is compared.
			if (operation.PrimaryMailboxTargetDatabase != null &&
				operation.PrimaryMailboxTargetDatabase.Server.Version > maxVersion)
			{
				maxVersion = operation.PrimaryMailboxTargetDatabase.Server.Version;
			}
			if (operation.ArchiveMailboxTargetDatabase != null &&
				operation.ArchiveMailboxTargetDatabase.Server.Version > maxVersion)
			{
				maxVersion = operation.ArchiveMailboxTargetDatabase.Server.Version;
			}
			// Only the major version must match, so databases on any build of this API's major
			// version are accepted.
			return ExchangeVersionHelper.AreMajorVersionEqual(maxVersion, ExchangeVersion);
		}

		/// <summary>
		/// Abstract because the move-request cmdlets differ between Exchange versions.
		/// </summary>
		protected abstract void ExecuteOperation(CreateLocalMoveMailboxRequestOperation operation, ExecuteCommandContext context);

		#endregion CreateLocalMoveMailboxRequest

		#region GetMoveMailboxRequestInfo

		protected sealed override Boolean TryExecuteOperation(GetMoveMailboxRequestInfoOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		protected abstract void ExecuteOperation(GetMoveMailboxRequestInfoOperation operation, ExecuteCommandContext context);

		#endregion GetMoveMailboxRequestInfo

		#region DeleteMoveMailboxRequest

		protected sealed override Boolean TryExecuteOperation(DeleteMoveMailboxRequestOperation operation)
		{
			if (!CanExecuteOperation(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		protected abstract void ExecuteOperation(DeleteMoveMailboxRequestOperation operation, ExecuteCommandContext context);

		#endregion DeleteMoveMailboxRequest

		private Boolean CanExecuteOperation(ProcessMoveMailboxRequestOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}
			// When a move request is already active, its target database decides the version.
			// Otherwise the mailbox's current database does.
			if (operation.ActiveRequestTargetDatabase != null)
			{
				// Check that target database in the active request, if any, has actual MAJOR version.
				return ExchangeVersionHelper.AreMajorVersionEqual(
					operation.ActiveRequestTargetDatabase.Server.Version, ExchangeVersion);
			}

			return ExchangeVersionHelper.AreMajorVersionEqual(
				operation.MailboxDatabase.Server.Version, ExchangeVersion);
		}

		#region GetUMDialPlans

		protected override Boolean TryExecuteOperation(GetUMDialPlansOperation operation)
		{
			// The UM checks run after the common check; if either fails, no command runs.
			if (!CanExecuteOperationCommon(operation) || !IsUMOperationsSupported())
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private void ExecuteOperation(GetUMDialPlansOperation operation, ExecuteCommandContext context)
		{
			GetUMDialPlanCommand psCommand = new GetUMDialPlanCommand();
			ExecutePSCommand(psCommand, context);

			// Each returned dial plan is wrapped in a builder and added to the operation's result
			// list in the order the cmdlet returned them.
			foreach (UMDialPlanPropertySet umDialPlanPropertySet in psCommand.GetResultObjects())
			{
				UMDialPlanBuilder adsiAgeObject = new UMDialPlanBuilder(umDialPlanPropertySet);
				operation.ResultObjects.Add(adsiAgeObject);
			}
		}

		private Boolean IsUMOperationsSupported()
		{
			// True only when ExchangeVersion equals ADM_EXCHANGE_2010; all three comparisons test
			// that same value.
			return ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 ||
				ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 ||
				ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010;
		}

		#endregion GetUMDialPlans

		#region GetMobileDevicesMailboxPolicies

		protected override Boolean TryExecuteOperation(GetMobileDevicesMailboxPoliciesOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private void ExecuteOperation(GetMobileDevicesMailboxPoliciesOperation operation, ExecuteCommandContext context)
		{
			// Versions before Exchange 2010 use the ActiveSync policy cmdlet, and each result is
			// cast to MobileMailboxPolicyPropertySet so both branches feed the same builder type.
			if (ExchangeVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
			{
				GetActiveSyncMailboxPolicyCommand psCommand = new GetActiveSyncMailboxPolicyCommand();
				ExecutePSCommand(psCommand, context);

				foreach (ActiveSyncMailboxPolicyPropertySet activeSyncMailboxPolicyPropSet
					in psCommand.GetResultObjects())
				{
					MobileDevicesMailboxPolicyBuilder adsiAgObject = new MobileDevicesMailboxPolicyBuilder(
						(MobileMailboxPolicyPropertySet)activeSyncMailboxPolicyPropSet);
					operation.ResultObjects.Add(adsiAgObject);
				}
				return;
			}

			GetMobileDeviceMailboxPolicyCommand psCommandMailPolicy = new GetMobileDeviceMailboxPolicyCommand();
			ExecutePSCommand(psCommandMailPolicy, context);
			foreach (MobileMailboxPolicyPropertySet mobilePropertySet in psCommandMailPolicy.GetResultObjects())
			{
				MobileDevicesMailboxPolicyBuilder adsiAgObject = new MobileDevicesMailboxPolicyBuilder(mobilePropertySet);
				operation.ResultObjects.Add(adsiAgObject);
			}
		}

		#endregion GetMobileDevicesMailboxPolicies

		#region GetExchangeAutoMappings

		protected sealed override Boolean TryExecuteOperation(GetExchangeAutoMappingsOperation operation)
		{
			if (!CanExecuteOperationCommon(operation))
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private void ExecuteOperation(GetExchangeAutoMappingsOperation operation, ExecuteCommandContext context)
		{
			// Auto-mapping is read from the recipient's delegate link attribute through the
			// security descriptor provider, not from a dedicated cmdlet.
			ISecurityDescriptorProvider securityDescriptorProvider = CreateSecurityDescriptorProvider(context);
			operation.Result = ((IPowerShellSecurityDescriptorProvider)securityDescriptorProvider).GetMailboxAutoMappingsFor(
				operation.PureRecipient, operation.Trustees);
		}

		#endregion GetExchangeAutoMappings

		#region GetUMMailboxPolicies

		protected override Boolean TryExecuteOperation(GetUMMailboxPoliciesOperation operation)
		{
			if (!CanExecuteOperationCommon(operation) || !IsUMOperationsSupported())
			{
				return false;
			}

			ExecuteCommandContext context = CreateExecuteCommandContext(operation);
			ExecuteOperation(operation, context);
			return true;
		}

		private void ExecuteOperation(GetUMMailboxPoliciesOperation operation, ExecuteCommandContext context)
		{
			GetUMMailboxPolicyCommand psCommand = new GetUMMailboxPolicyCommand();
			ExecutePSCommand(psCommand, context);

			foreach (UMMailboxPolicyPropertySet umMailboxPolicyPropertySet in psCommand.GetResultObjects())
			{
				// Policies without a dial plan are left out of the results.
				if (!String.IsNullOrEmpty(umMailboxPolicyPropertySet.UMDialPlan))
				{
					UMMailboxPolicyBuilder adsiAgeObject = new UMMailboxPolicyBuilder(umMailboxPolicyPropertySet);
					operation.ResultObjects.Add(adsiAgeObject);
				}
			}
		}

		#endregion GetUMMailboxPolicies

		protected virtual void AddCommonIdentityPSCommandParameters(IIdentityPowerShellCommand psCommand, IAdmObject targetObject)
		{
			// A caller that has already set Identity keeps it; DomainController is always
			// overwritten with the target object's preferred controller.
			if (String.IsNullOrEmpty(psCommand.Identity))
			{
				psCommand.Identity = GetTargetObjectIdentity(targetObject);
			}
			psCommand.DomainController = GetDomainControllerParameterValue(targetObject);
		}

		/// <summary>
		/// Virtual so subclasses can supply a different identity form; the default is the
		/// on-premise DN.
		/// </summary>
		protected virtual string GetTargetObjectIdentity(IAdmObject targetObject)
		{
			return GetTargetObjectOnPremiseIdentity(targetObject);
		}

		protected static string GetTargetObjectOnPremiseIdentity(IAdmObject targetObject)
		{
			// The DN is written with EscapeAttributeValueOptions.None.
			return targetObject.ObjectInfo.DN.ToString(EscapeAttributeValueOptions.None);
		}

		protected static string GetDomainControllerParameterValue(IAdmObject admObject)
		{
			// The server taken from the object's ADsPath selects the directory connector, which
			// then returns the domain controller name passed to PowerShell.
			string serverName = admObject.ObjectInfo.Path.Server;

			return DirectoryConnectorProvider.Instance.GetConnector(serverName).GetGetPreferredDomainController(serverName, true);
		}

		protected virtual Boolean CanExecuteOperationCommon(ExchangeOperation operation)
		{
			// For on-premise organizations, this API is used only if the organization has a server
			// of this exact version. Any other location is accepted only by the Exchange Online
			// API.
			if (operation.ExchangeOrganization.Location == ExchangeLocation.OnPremise)
			{
				if (!((OnPremiseExchangeOrganization)operation.ExchangeOrganization)
						.ContainsServerOfVersion(ExchangeVersion))
				{
					return false;
				}
			}
			else if (ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
			{
				return false;
			}

			return true;
		}

		protected ExecuteCommandContext CreateExecuteCommandContext(ExchangeOperation operation)
		{
			// The credential is fetched from the credential provider for every operation and
			// travels with it in the context.
			return CreateExecuteCommandContext(operation, CredentialProvider.GetCredential(operation));
		}

		protected static ExecuteCommandContext CreateExecuteCommandContext(ExchangeOperation operation,
			NetworkCredential credential)
		{
			return new ExecuteCommandContext(operation, credential);
		}

		protected virtual void ExecutePSCommand(IPowerShellCommand command, ExecuteCommandContext context)
		{
			IPowerShellCommandExecutor commandExecutor;
			// Exchange Online executors are created without the context credential; on-premise
			// executors get it. An organization that is neither type fails the cast with
			// InvalidCastException.
			if (context.ExchangeOperation.ExchangeOrganization is ExchangeOnlineOrganization exchangeOnline)
			{
				commandExecutor = ExecutorFactory.CreateExecutor(exchangeOnline, false);
			}
			else
			{
				commandExecutor = ExecutorFactory.CreateExecutor(
					(OnPremiseExchangeOrganization)context.ExchangeOperation.ExchangeOrganization,
					context.Credential);
			}
			// A new executor is created for each command and disposed right after it runs, so no
			// session is kept between commands.
			using (commandExecutor)
			{
				commandExecutor.Execute(command);
			}
		}

		/// <summary>
		/// Each call creates a new provider bound to the given context; reads and writes through it
		/// use that context's credential and organization.
		/// </summary>
		protected virtual IPowerShellSecurityDescriptorProvider CreateSecurityDescriptorProvider(ExecuteCommandContext context)
		{
			return new PSSecurityDescriptorProvider(this, context);
		}

		#endregion ExchangeApi Members

		#region Nested Types

		/// <summary>
		/// An immutable pair of the operation and its credential, passed down to every command
		/// execution and helper object for that operation.
		/// </summary>
		protected sealed class ExecuteCommandContext
		{
			private readonly ExchangeOperation exchangeOperation;
			private readonly NetworkCredential credential;

			public ExecuteCommandContext(ExchangeOperation exchangeOperation, NetworkCredential credential)
			{
				this.exchangeOperation = exchangeOperation;
				this.credential = credential;
			}

			public ExchangeOperation ExchangeOperation
			{
				get
				{
					return exchangeOperation;
				}
			}

			public NetworkCredential Credential
			{
				get
				{
					return credential;
				}
			}
		}

		/// <summary>
		/// Reads mailbox and AD permissions by running Get-*Permission commands, and turns
		/// permission changes into Add-/Remove-* command objects for the caller to run.
		/// </summary>
		protected class PSSecurityDescriptorProvider : SecurityDescriptorProvider, IPowerShellSecurityDescriptorProvider
		{
			/// <summary>
			/// The only extended right this provider maps by name.
			/// </summary>
			private static readonly Dictionary<string, ADAceExtendedRight> extendedRightsMap = new Dictionary<string, ADAceExtendedRight>
			{
				{ "Send-As", ADAceExtendedRight.SendAs }
			};

			private readonly PowerShellExchangeApi exchangeApi;
			private readonly ExecuteCommandContext context;

			/// <summary>
			/// The base class gets the principal reference converter for this context; it resolves
			/// trustee names returned by PowerShell into object references.
			/// </summary>
			public PSSecurityDescriptorProvider(PowerShellExchangeApi exchangeApi, ExecuteCommandContext context)
				: base(exchangeApi.CreatePrincipalReferenceProvider(context))
			{
				this.exchangeApi = exchangeApi;
				this.context = context;
			}

			protected ExecuteCommandContext Context
			{
				get
				{
					return context;
				}
			}

			protected void ExecutePSCommand(IIdentityPowerShellCommand command, IAdmObject admObject)
			{
				// Identity and DomainController are filled from the target object before the
				// command runs, just as for the API's own commands.
				exchangeApi.AddCommonIdentityPSCommandParameters(command, admObject);
				exchangeApi.ExecutePSCommand(command, context);
			}

			#region ISecurityDescriptorProvider Members

			public override ADObjectSecurityDescriptor GetADObjectSecurityDescriptor(IAdmObject admObject)
			{
				GetADPermissionCommand psCommand = new GetADPermissionCommand();
				ExecutePSCommand(psCommand, admObject);

				// All trustee names are queued first and then converted in one batch. ToADAce must
				// run only after ConvertAllToObjectReferences, because it reads the converted
				// results.
				AddUsernamesToResolve(psCommand.ResultPermissions);
				PrincipalReferenceConverter.ConvertAllToObjectReferences();

				List<ADAce> aces = new List<ADAce>(psCommand.ResultPermissions.Count);
				foreach (ADAcePropertySet acePropertySet in psCommand.ResultPermissions)
				{
					ADAce ace = ToADAce(acePropertySet);
					// ACEs whose trustee name could not be turned into a reference are dropped
					// from the descriptor.
					if (ace != null)
					{
						aces.Add(ace);
					}
				}

				return new ADObjectSecurityDescriptor(aces);
			}

			public override MailboxSecurityDescriptor GetMailboxSecurityDescriptor(IAdmObject admObject)
			{
				// Two separate runs are needed: one with IsOwnerRequested for the owner, and one
				// for the permission entries.
				GetMailboxPermissionCommand psCommandOwner = new GetMailboxPermissionCommand();
				psCommandOwner.IsOwnerRequested = true;
				ExecutePSCommand(psCommandOwner, admObject);
				// The owner is queued together with the trustees, so both are resolved in the
				// single conversion call that follows.
				if (!String.IsNullOrEmpty(psCommandOwner.ResultOwner.Owner))
				{
					AddUsernameToResolve(psCommandOwner.ResultOwner.Owner);
				}

				GetMailboxPermissionCommand psCommand = new GetMailboxPermissionCommand();
				ExecutePSCommand(psCommand, admObject);

				AddUsernamesToResolve(psCommand.ResultPermissions);
				PrincipalReferenceConverter.ConvertAllToObjectReferences();

				AdmObjectReference owner = null;
				if (!String.IsNullOrEmpty(psCommandOwner.ResultOwner.Owner))
				{
					owner = ToObjectReference(psCommandOwner.ResultOwner.Owner);
				}

				List<MailboxAce> aces = new List<MailboxAce>(psCommand.ResultPermissions.Count);
				foreach (MailboxAcePropertySet acePropertySet in psCommand.ResultPermissions)
				{
					MailboxAce ace = ToMailboxAce(acePropertySet);
					if (ace != null)
					{
						aces.Add(ace);
					}
				}

				return new MailboxSecurityDescriptor(owner, aces);
			}

			/// <summary>
			/// Returns one flag per trustee, in the trustees' order; a trustee is true only when
			/// its mailbox DN appears in the recipient's msExchDelegateListLink. For example, with
			/// trustees [A, B, C] and a delegate list holding only A's mailbox DN, the result is
			/// [true, false, false].
			/// </summary>
			public virtual bool[] GetMailboxAutoMappingsFor(IAdmObject admObject, IList<AdmObjectReference> trustees)
			{
				// Result list with default 'false' values.
				bool[] result = new bool[trustees.Count];

				// Bind all unbound references to real objects first (if any) and build a HashSet of their object DNs.
				List<AdmObjectReference> unboundTrustees = new List<AdmObjectReference>(trustees.Count);
				// References with no DN yet are resolved in one batch, so that later binding can
				// reach them.
				foreach (AdmObjectReference trustee in trustees)
				{
					if (AdmObjectReference.ExtractObjectDN(trustee) == null)
					{
						// Unbound object,
						unboundTrustees.Add(trustee);
					}
				}
				if (unboundTrustees.Count > 0)
				{
					AdmObjectReferenceResolver.Instance.ResolveObjectReferences(unboundTrustees);
				}

				string[] delegateList = AdsiHelper.GetAttributeValues<string>(admObject,
					"msExchDelegateListLink", false);
				if (delegateList == null || delegateList.Length == 0)
				{
					// Mailbox has no two-way permissions at all.
					return result;
				}
				// DN comparison uses DN.StringComparer, so the lookup does not depend on
				// differences in how each DN string is written.
				HashSet<string> delegateObjectDNs = new HashSet<string>(delegateList, DN.StringComparer);

				for (var i = 0; i < trustees.Count; i++)
				{
					AdmObjectReference trustee = trustees[i];

					// Non-object trustees keep their default false.
					if (!trustee.IsRealObject)
					{
						// Skip empty / special Trustee references.
						continue;
					}

					string mailboxObjectCanonicalDN;
					try
					{
						// Only mailbox-enabled recipients are checked; local archive recipients
						// are skipped.
						IAdmObject pureRecipient = AdmObjectBinder.BindToObject(trustee);
						// Check that target object is a mailbox (any: user, group or resource).
						var adsiPureRecipient = pureRecipient as IAdmExchangeMailOps2;
						if (adsiPureRecipient == null)
						{
							continue;
						}
						if (adsiPureRecipient.RecipientType != ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
						{
							continue;
						}
						ADM_EXCHANGERECIPIENTLOCATION_ENUM recipientLocation = adsiPureRecipient.RecipientLocation;
						if (recipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_LOCALARCHIVE)
						{
							continue;
						}
						// For a linked master account, the delegate list holds the linked
						// mailbox's DN rather than the account's own, so that mailbox is searched
						// for. If none is found, the result stays false.
						if (recipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT)
						{
							AdmSearchResult linkedMailbox = AdmExchangeHelper.SearchLinkedMailbox(pureRecipient,
								new string[] { "objectSid" });
							if (linkedMailbox == null)
							{
								continue;
							}
							mailboxObjectCanonicalDN = linkedMailbox.AdsPath.DN;
						}
						else
						{
							// pureRecipient is the mailbox, get its ADsPath and canonical DN.
							mailboxObjectCanonicalDN = pureRecipient.ObjectInfo.Path.DN;
						}
					}
					catch (COMException)
					{
						// Skip bad references
						continue;
					}

					result[i] = delegateObjectDNs.Contains(mailboxObjectCanonicalDN);
				}

				return result;
			}

			/// <summary>
			/// Only builds commands and does not run them. The owner command, if any, comes first,
			/// followed by one command per modification in the given order.
			/// </summary>
			public IList<IdentityPowerShellCommand> ModifyMailboxSecurityDescriptor(AdmObjectReference newOwner,
				IList<AceModification> aceModifications)
			{
				IList<IdentityPowerShellCommand> commands = new List<IdentityPowerShellCommand>();

				if (newOwner != null)
				{
					AddMailboxPermissionCommand psCommandAddOwner = new AddMailboxPermissionCommand();
					// The owner is converted with ConversionType.General into the form PowerShell
					// expects.
					psCommandAddOwner.Owner = PrincipalReferenceConverter.ConvertToApiSpecificObjectId(newOwner,
						ConversionType.General);
					commands.Add(psCommandAddOwner);
				}

				if (aceModifications != null)
				{
					foreach (AceModification aceModification in aceModifications)
					{
						// Every ACE must be a MailboxAce; any other ACE type throws
						// InvalidCastException.
						MailboxAce mailboxAce = (MailboxAce)aceModification.Ace;
						if (aceModification.ModificationType == AceModificationType.Add)
						{
							AddMailboxPermissionCommand psCommand = new AddMailboxPermissionCommand();
							CopyToMailboxAcePropertySet(mailboxAce, psCommand.PropertySet);
							// AutoMapping is set only when the ACE has a value, so otherwise the
							// cmdlet's own default applies. Remove commands never carry it.
							if (mailboxAce.AutoMapping.HasValue)
							{
								psCommand.AutoMapping = mailboxAce.AutoMapping.Value;
							}
							commands.Add(psCommand);
						}
						else
						{
							RemoveMailboxPermissionCommand psCommand = new RemoveMailboxPermissionCommand();
							CopyToMailboxAcePropertySet(mailboxAce, psCommand.PropertySet);
							commands.Add(psCommand);
						}
					}
				}

				return commands;
			}

			public IList<IdentityPowerShellCommand> ModifyADObjectSecurityDescriptor(IList<AceModification> aceModifications)
			{
				List<IdentityPowerShellCommand> commands = new List<IdentityPowerShellCommand>();
				// A null command from an override means nothing to do for that modification, and
				// it is skipped.
				foreach (AceModification aceModification in aceModifications)
				{
					IdentityPowerShellCommand command = ModifyADObjectSecurityDescriptor(aceModification);
					if (command != null)
					{
						commands.Add(command);
					}
				}
				return commands;
			}

			#endregion ISecurityDescriptorProvider Members

			protected virtual IdentityPowerShellCommand ModifyADObjectSecurityDescriptor(AceModification aceModification)
			{
				// Every modification that is not Add is treated as a removal.
				if (aceModification.ModificationType == AceModificationType.Add)
				{
					AddADPermissionCommand psCommand = new AddADPermissionCommand();
					CopyToADAcePropertySet((ADAce)aceModification.Ace, psCommand.PropertySet);
					return psCommand;
				}

				ADAce adAce = (ADAce)aceModification.Ace;
				RemoveADPermissionCommand psCommandRemove = new RemoveADPermissionCommand();
				CopyToADAcePropertySet(adAce, psCommandRemove.PropertySet);
				return psCommandRemove;
			}

			#region PS related stuff

			private void AddUsernamesToResolve(IEnumerable acePropertySets)
			{
				foreach (AcePropertySet acePropertySet in acePropertySets)
				{
					AddUsernameToResolve(acePropertySet.User);
				}
			}

			private MailboxAce ToMailboxAce(MailboxAcePropertySet acePropertySet)
			{
				// A null trustee means the name could not be converted, and the caller drops the
				// ACE.
				AdmObjectReference trustee = ToObjectReference(acePropertySet.User);
				if (trustee == null)
				{
					return null;
				}

				// AccessRights is cast numerically from the PowerShell rights value to the mailbox
				// rights enum.
				MailboxAce mailboxAce = new MailboxAce(
					trustee,
					(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM)acePropertySet.AccessRights,
					acePropertySet.Deny,
					acePropertySet.IsInherited);
				return mailboxAce;
			}

			private ADAce ToADAce(ADAcePropertySet acePropertySet)
			{
				AdmObjectReference trustee = ToObjectReference(acePropertySet.User);
				if (trustee == null)
				{
					return null;
				}

				ADAce adAce = new ADAce(
					trustee,
					(Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM)acePropertySet.AccessRights,
					acePropertySet.Deny,
					acePropertySet.IsInherited);
				string[] extendedRights = acePropertySet.ExtendedRights;
				// Only the first extended right is looked at. "Send-As" maps to SendAs, and any
				// other name marks the ACE as Unsupported rather than failing.
				if (extendedRights != null && extendedRights.Length > 0)
				{
					ADAceExtendedRight extendedRight;
					if (extendedRightsMap.TryGetValue(extendedRights[0], out extendedRight))
					{
						adAce.ExtendedRight = extendedRight;
					}
					else
					{
						adAce.ExtendedRight = ADAceExtendedRight.Unsupported;
					}
				}

				return adAce;
			}

			private void CopyToMailboxAcePropertySet(MailboxAce mailboxAce, MailboxAcePropertySet mailboxAcePropertySet)
			{
				// Only trustee, deny flag and rights are copied; IsInherited is not sent to the
				// cmdlet.
				mailboxAcePropertySet.User = PrincipalReferenceConverter.ConvertToApiSpecificObjectId(mailboxAce.User,
					ConversionType.General);
				mailboxAcePropertySet.Deny = mailboxAce.Deny;
				mailboxAcePropertySet.AccessRights = (MailboxRights)mailboxAce.AccessRights;
			}

			private void CopyToADAcePropertySet(ADAce adAce, ADAcePropertySet adAcePropertySet)
			{
				adAcePropertySet.User = PrincipalReferenceConverter.ConvertToApiSpecificObjectId(adAce.User,
					ConversionType.General);
				adAcePropertySet.Deny = adAce.Deny;
				adAcePropertySet.AccessRights = (ActiveDirectoryRights)adAce.AccessRights;
				// With no extended right the property is left unset. SendAs is the only one that
				// can be written back; any other value throws NotSupportedException.
				if (adAce.ExtendedRight != null)
				{
					if (adAce.ExtendedRight == ADAceExtendedRight.SendAs)
					{
						adAcePropertySet.ExtendedRights = new String[] { "Send-As" };
					}
					else
					{
						throw new NotSupportedException();
					}
				}
			}

			#endregion PS related stuff
		}

		/// <summary>
		/// Gives mail-parameter builders and persisters the API version, the reference converters,
		/// the security descriptor provider and command execution, all bound to one operation's
		/// context.
		/// </summary>
		protected abstract class MailParametersExchangeApiAdapter : IMailParametersExchangeApiAdapter
		{
			private readonly ADM_EXCHANGE_VERSION apiVersion;
			private readonly IPowerShellSecurityDescriptorProvider securityDescriptorProvider;
			private readonly IAdmObjectReferenceConverter objectReferenceConverter;
			private readonly IAdmObjectReferenceConverter principalReferenceConverter;
			private readonly PowerShellExchangeApi api;
			private readonly ExecuteCommandContext context;

			/// <summary>
			/// These saved values are plain storage with no logic here; builders and persisters set
			/// and read them.
			/// </summary>
			private AdmExchangeProxyAddress[] savedProxyAddresses;
			private AdmObjectReference[] savedAcceptMessagesOnlyFrom;
			private AdmObjectReference[] savedRejectMessagesOnlyFrom;

			protected MailParametersExchangeApiAdapter(PowerShellExchangeApi api, ExecuteCommandContext context)
			{
				// Everything is captured once at construction, so the adapter reuses one security
				// descriptor provider and one pair of converters for the whole operation.
				apiVersion = api.ExchangeVersion;
				securityDescriptorProvider = api.CreateSecurityDescriptorProvider(context);
				// The cast requires a target-object operation, like
				// CreatePrincipalReferenceProvider.
				objectReferenceConverter = api.ObjectReferenceConverterFactory.CreateObjectReferenceProvider(
					(TargetObjectExchangeOperation)context.ExchangeOperation);
				principalReferenceConverter = api.CreatePrincipalReferenceProvider(context);

				this.api = api;
				this.context = context;
			}

			#region IMailParametersExchangeApiAdapter Members

			public ADM_EXCHANGE_VERSION ApiVersion
			{
				get
				{
					return apiVersion;
				}
			}

			public IPowerShellSecurityDescriptorProvider SecurityDescriptorProvider
			{
				get
				{
					return securityDescriptorProvider;
				}
			}

			public IAdmObjectReferenceConverter ObjectReferenceConverter
			{
				get
				{
					return objectReferenceConverter;
				}
			}

			public IAdmObjectReferenceConverter PrincipalReferenceConverter
			{
				get
				{
					return principalReferenceConverter;
				}
			}

			public AdmExchangeProxyAddress[] SavedProxyAddresses
			{
				get
				{
					return savedProxyAddresses;
				}
				set
				{
					savedProxyAddresses = value;
				}
			}

			public AdmObjectReference[] SavedAcceptMessagesOnlyFrom
			{
				get
				{
					return savedAcceptMessagesOnlyFrom;
				}
				set
				{
					savedAcceptMessagesOnlyFrom = value;
				}
			}

			public AdmObjectReference[] SavedRejectMessagesOnlyFrom
			{
				get
				{
					return savedRejectMessagesOnlyFrom;
				}
				set
				{
					savedRejectMessagesOnlyFrom = value;
				}
			}

			public string GetTargetObjectIdentity(IAdmObject targetObject)
			{
				return api.GetTargetObjectIdentity(targetObject);
			}

			/// <summary>
			/// Runs commands the same way the API runs its own, so identity and domain controller
			/// are filled identically.
			/// </summary>
			public virtual void ExecuteIdentityPSCommand(IIdentityPowerShellCommand command, IAdmObject targetObject)
			{
				api.AddCommonIdentityPSCommandParameters(command, targetObject);
				api.ExecutePSCommand(command, context);
			}

			/// <summary>
			/// Left abstract because the calendar processing and auto-reply commands differ per
			/// Exchange version.
			/// </summary>
			public abstract GetCalendarProcessingBaseCommand CreateGetCalendarProcessingCommand();

			public abstract AdmExchangeMailboxAutoReplyConfiguration LoadAutoReplyConfiguration(IAdmObject targetObject);

			#endregion IMailParametersExchangeApiAdapter Members

			public ExecuteCommandContext Context
			{
				get
				{
					return context;
				}
			}

			protected PowerShellExchangeApi Api
			{
				get
				{
					return api;
				}
			}
		}

		#endregion Nested Types
	}
}
