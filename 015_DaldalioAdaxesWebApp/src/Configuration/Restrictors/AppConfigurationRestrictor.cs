/*
 * Works out which web-interface operations, custom commands and features a configuration allows,
 * and keeps the result as allow-flags on operation objects that live for the whole restrictor.
 * InitFromOperations walks the enabled operation DTOs and, for each type it handles, either calls
 * SetIsAllowed directly or routes the DTO to a hook. The default virtual hooks only check their
 * arguments and then allow. The abstract hooks are left to subclasses, which also set the feature
 * flags and ReportsSettings through protected setters. Callers read the results through explicit
 * IAppConfigurationRestrictor members that return the same objects the protected properties
 * expose.
 */
using System;
using System.Linq;

using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	/// <summary>
	/// A subclass must implement the five abstract hooks for copy, create, modify, Exchange
	/// properties and rename. It may override the default hooks to make permission depend on the
	/// DTO or the configuration.
	/// </summary>
	public abstract class AppConfigurationRestrictor : ConfigurationRestrictor, IAppConfigurationRestrictor
	{
		/// <summary>
		/// Each operation object is created with the instance and is readonly. SetIsAllowed and
		/// similar calls change it in place, so whatever InitFromOperations records is what both
		/// the protected and interface properties return afterwards.
		/// </summary>
		private readonly ConfigurationRestrictorOperation addMember = new();
		private readonly ConfigurationRestrictorOperation removeMember = new();
		private readonly ConfigurationRestrictorOperation changePassword = new();
		private readonly ConfigurationRestrictorOperation resetPassword = new();
		private readonly ConfigurationRestrictorOperation copy = new();
		private readonly ConfigurationRestrictorOperation export = new();
		/// <summary>
		/// Create, custom command, modify, convert-mailbox and Exchange-properties use specialised
		/// operation types, because their permission holds more than a single allowed flag.
		/// </summary>
		private readonly ConfigurationRestrictorCreateOperation create = new();
		private readonly ConfigurationRestrictorOperation enableAccount = new();
		private readonly ConfigurationRestrictorOperation disableAccount = new();
		private readonly ConfigurationRestrictorOperation delete = new();
		private readonly ConfigurationRestrictorCustomCommandOperation executeCustomCommand = new();
		private readonly ConfigurationRestrictorModifyOperation modify = new();
		private readonly ConfigurationRestrictorOperation modifyUserAdvancedParams = new();
		private readonly ConfigurationRestrictorOperation createMailbox = new();
		private readonly ConfigurationRestrictorOperation deleteMailbox = new();
		private readonly ConfigurationRestrictorOperation moveMailbox = new();
		private readonly ConfigurationRestrictorOperation enableEmailAddress = new();
		private readonly ConfigurationRestrictorOperation deleteEmailAddress = new();
		private readonly ConfigurationRestrictorConvertMailboxOperation convertMailbox = new();
		private readonly ConfigurationRestrictorExchangePropertiesOperation exchangeProperties = new();
		private readonly ConfigurationRestrictorOperation move = new();
		private readonly ConfigurationRestrictorOperation resetAccount = new();
		private readonly ConfigurationRestrictorOperation sendMail = new();
		private readonly ConfigurationRestrictorOperation sendSms = new();
		private readonly ConfigurationRestrictorOperation unlockAccount = new();
		private readonly ConfigurationRestrictorOperation restoreDeletedObjects = new();
		private readonly ConfigurationRestrictorOperation exportVCard = new();
		private readonly ConfigurationRestrictorOperation addToBasket = new();
		private readonly ConfigurationRestrictorOperation resetMultifactorAuthentication = new();

		/// <summary>
		/// Stays null until a subclass assigns ReportsSettings, and IsReportGenerationAllowed reads
		/// through it.
		/// </summary>
		private ConfigurationRestrictorReportsSettings reportsSettings;

		/// <summary>
		/// These feature flags start as false and change only through the protected setters, so a
		/// subclass that never sets one reports that feature as off.
		/// </summary>
		private bool passwordSelfServiceEnabled;
		private bool reportsEnabled;
		private bool basketEnabled;
		private bool favoritesEnabled;
		private bool approvalsEnabled;
		private bool serviceNotificationsEnabled;


		#region IConfigurationRestrictor implementation
		/// <summary>
		/// Explicit implementations turn each protected concrete member into its interface type.
		/// Consumers holding IAppConfigurationRestrictor therefore get read access without the
		/// concrete mutators.
		/// </summary>
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.AddMember => AddMember;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.RemoveMember => RemoveMember;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.ChangePassword => ChangePassword;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.ResetPassword => ResetPassword;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.Copy => Copy;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.Export => Export;
		IConfigurationRestrictorCreateOperation IAppConfigurationRestrictor.Create => Create;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.EnableAccount => EnableAccount;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.DisableAccount => DisableAccount;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.Delete => Delete;
		IConfigurationRestrictorModifyOperation IAppConfigurationRestrictor.Modify => Modify;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.ModifyUserAdvancedParams => ModifyUserAdvancedParams;
		IConfigurationRestrictorCustomCommandOperation IAppConfigurationRestrictor.ExecuteCustomCommand => ExecuteCustomCommand;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.CreateMailbox => CreateMailbox;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.DeleteMailbox => DeleteMailbox;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.MoveMailbox => MoveMailbox;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.EnableEmailAddress => EnableEmailAddress;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.DeleteEmailAddress => DeleteEmailAddress;
		IConfigurationRestrictorConvertMailboxOperation IAppConfigurationRestrictor.ConvertMailbox => ConvertMailbox;
		IConfigurationRestrictorExchangePropertiesOperation IAppConfigurationRestrictor.ExchangeProperties => ExchangeProperties;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.Move => Move;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.ResetAccount => ResetAccount;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.SendMail => SendMail;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.SendSms => SendSms;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.UnlockAccount => UnlockAccount;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.RestoreDeletedObjects => RestoreDeletedObjects;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.ExportVCard => ExportVCard;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.AddToBasket => AddToBasket;
		IConfigurationRestrictorOperation IAppConfigurationRestrictor.ResetMultifactorAuthentication => ResetMultifactorAuthentication;

		bool IAppConfigurationRestrictor.PasswordSelfServiceEnabled => PasswordSelfServiceEnabled;
		bool IAppConfigurationRestrictor.ReportsEnabled => ReportsEnabled;
		bool IAppConfigurationRestrictor.BasketEnabled => BasketEnabled;
		bool IAppConfigurationRestrictor.FavoritesEnabled => FavoritesEnabled;
		bool IAppConfigurationRestrictor.ApprovalsEnabled => ApprovalsEnabled;
		bool IAppConfigurationRestrictor.ServiceNotificationsEnabled => ServiceNotificationsEnabled;
		IConfigurationRestrictorReportsSettings IAppConfigurationRestrictor.ReportsSettings => ReportsSettings;

		/// <summary>
		/// Hands the check to ReportsSettings, so a subclass has to assign that property before
		/// this method is called.
		/// </summary>
		public override bool IsReportGenerationAllowed(Guid reportId)
		{
			return ReportsSettings.IsReportGenerationAllowed(reportId);
		}
		#endregion IConfigurationRestrictor implementation


		protected ConfigurationRestrictorOperation AddMember => addMember;
		protected ConfigurationRestrictorOperation RemoveMember => removeMember;
		protected ConfigurationRestrictorOperation ChangePassword => changePassword;
		protected ConfigurationRestrictorOperation ResetPassword => resetPassword;
		protected ConfigurationRestrictorOperation Copy => copy;
		protected ConfigurationRestrictorOperation Export => export;
		protected ConfigurationRestrictorCreateOperation Create => create;
		protected ConfigurationRestrictorOperation EnableAccount => enableAccount;
		protected ConfigurationRestrictorOperation DisableAccount => disableAccount;
		protected ConfigurationRestrictorOperation Delete =>	delete;
		protected ConfigurationRestrictorCustomCommandOperation ExecuteCustomCommand =>	executeCustomCommand;
		protected ConfigurationRestrictorModifyOperation Modify => modify;
		protected ConfigurationRestrictorOperation ModifyUserAdvancedParams => modifyUserAdvancedParams;
		protected ConfigurationRestrictorOperation CreateMailbox => createMailbox;
		protected ConfigurationRestrictorOperation DeleteMailbox => deleteMailbox;
		protected ConfigurationRestrictorOperation MoveMailbox => moveMailbox;
		protected ConfigurationRestrictorOperation EnableEmailAddress => enableEmailAddress;
		protected ConfigurationRestrictorOperation DeleteEmailAddress => deleteEmailAddress;
		/// <summary>
		/// Unlike its siblings this accessor is public, so ConvertMailbox can also be reached on
		/// the concrete type, not only through the interface.
		/// </summary>
		public ConfigurationRestrictorConvertMailboxOperation ConvertMailbox => convertMailbox;

		protected ConfigurationRestrictorExchangePropertiesOperation ExchangeProperties => exchangeProperties;
		protected ConfigurationRestrictorOperation Move => move;
		protected ConfigurationRestrictorOperation ResetAccount => resetAccount;
		protected ConfigurationRestrictorOperation SendMail => sendMail;
		protected ConfigurationRestrictorOperation SendSms => sendSms;
		protected ConfigurationRestrictorOperation UnlockAccount => unlockAccount;
		protected ConfigurationRestrictorOperation RestoreDeletedObjects => restoreDeletedObjects;
		protected ConfigurationRestrictorOperation ExportVCard => exportVCard;
		protected ConfigurationRestrictorOperation AddToBasket => addToBasket;
		/// <summary>
		/// Subclasses assign this, and the interface property and IsReportGenerationAllowed both
		/// read it.
		/// </summary>
		protected ConfigurationRestrictorReportsSettings ReportsSettings
		{
			get => reportsSettings;
			set => reportsSettings = value;
		}
		protected ConfigurationRestrictorOperation ResetMultifactorAuthentication => resetMultifactorAuthentication;

		protected bool PasswordSelfServiceEnabled
		{
			get => passwordSelfServiceEnabled;
			set => passwordSelfServiceEnabled = value;
		}
		protected bool ReportsEnabled
		{
			get => reportsEnabled;
			set => reportsEnabled = value;
		}
		protected bool BasketEnabled
		{
			get => basketEnabled;
			set => basketEnabled = value;
		}
		protected bool FavoritesEnabled
		{
			get => favoritesEnabled;
			set => favoritesEnabled = value;
		}
		protected bool ApprovalsEnabled
		{
			get => approvalsEnabled;
			set => approvalsEnabled = value;
		}
		
		protected bool ServiceNotificationsEnabled
		{
			get => serviceNotificationsEnabled;
			set => serviceNotificationsEnabled = value;
		}


		protected AppConfigurationRestrictor()
		{
		}

		/// <summary>
		/// Both arguments must be non-null, and the method also reads operationsSettings.Operations
		/// and operationsSettings.CustomCommands.Items. Nothing here ever clears a permission, so
		/// duplicate entries or a second call only allow again what is already allowed. Operation
		/// types with no case in the switch are ignored.
		/// </summary>
		protected void InitFromOperations(OperationsSettingsDto operationsSettings, WebInterfaceConfiguration configuration)
		{
			if (operationsSettings == null)
			{
				throw new ArgumentNullException(nameof(operationsSettings));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			foreach (OperationDtoBase operation in operationsSettings.Operations)
			{
				// A disabled entry is skipped, so its operation keeps whatever state it already
				// had, which is not allowed unless another entry allowed it.
				if (!operation.Enabled)
				{
					continue;
				}

				switch (operation.Type)
				{
					// AddMembers and AddToGroup both end with AddMember allowed under the default
					// hooks, but each goes through its own overridable hook.
					case OperationType.AddMembers:
						InitFromAddMemberOperation(operation, configuration);
						break;
					case OperationType.RemoveMembers:
						InitFromRemoveMemberOperation(operation, configuration);
						break;
					case OperationType.AddToGroup:
						InitFromAddToGroupOperation(operation, configuration);
						break;
					case OperationType.ChangePassword:
						ChangePassword.SetIsAllowed();
						break;
					case OperationType.Copy:
						InitFromCopyOperation(operation, configuration);
						break;
					case OperationType.Create:
						// The cast assumes that Create entries arrive as CreateOperationDto, and
						// any other runtime type throws InvalidCastException here.
						CreateOperationDto createOperation = (CreateOperationDto)operation;
						InitFromCreateOperation(createOperation, configuration);
						break;
					case OperationType.Delete:
						InitFromDeleteOperation(operation, configuration);
						break;
					case OperationType.Export:
						Export.SetIsAllowed();
						break;
					case OperationType.DisableAccount:
						InitFromDisableAccountOperation(operation, configuration);
						break;
					case OperationType.Edit:
						InitFromModifyOperation(operation, configuration);
						break;
					case OperationType.AdvancedParameters:
						ModifyUserAdvancedParams.SetIsAllowed();
						break;
					case OperationType.EnableAccount:
						InitFromEnableAccountOperation(operation, configuration);
						break;
					case OperationType.CreateMailbox:
						InitFromCreateMailboxOperation(operation, configuration);
						break;
					case OperationType.MoveMailbox:
						MoveMailbox.SetIsAllowed();
						break;
					case OperationType.DeleteMailbox:
						DeleteMailbox.SetIsAllowed();
						break;
					case OperationType.DeleteEmailAddress:
						DeleteEmailAddress.SetIsAllowed();
						break;
					// Establishing an email address on an object and on a group share one hook and
					// one EnableEmailAddress flag.
					case OperationType.EstablishEmailAddress:
					case OperationType.EstablishEmailAddressOnGroup:
						InitFromEnableEmailAddressOperation(operation, configuration);
						break;
					case OperationType.EditExchangeProperties:
						// As with Create, the abstract hook needs the concrete DTO, so the entry
						// is cast before the hook is called.
						EditExchangePropertiesOperationDto editExchangePropertiesOperation = (EditExchangePropertiesOperationDto)operation;
						InitFromEditExchangePropertiesConfiguration(editExchangePropertiesOperation, configuration);
						break;
					case OperationType.Move:
						Move.SetIsAllowed();
						break;
					case OperationType.Rename:
						InitFromRenameOperation(operation, configuration);
						break;
					case OperationType.ResetAccount:
						ResetAccount.SetIsAllowed();
						break;
					case OperationType.ResetPassword:
						ResetPassword.SetIsAllowed();
						break;
					case OperationType.SendEmail:
						SendMail.SetIsAllowed();
						break;
					case OperationType.SendSms:
						SendSms.SetIsAllowed();
						break;
					case OperationType.UnlockAccount:
						UnlockAccount.SetIsAllowed();
						break;
					case OperationType.RestoreDeletedObject:
						RestoreDeletedObjects.SetIsAllowed();
						break;
					case OperationType.ExportVCard:
						ExportVCard.SetIsAllowed();
						break;
					case OperationType.AddToBasket:
						AddToBasket.SetIsAllowed();
						break;
					case OperationType.ResetMfa:
						ResetMultifactorAuthentication.SetIsAllowed();
						break;
					case OperationType.ConvertMailbox:
						// Only the DTO's Settings are passed on. If they are null,
						// InitFromConvertMailboxSettings throws through ThrowIfNull.
						InitFromConvertMailboxSettings(((ConvertMailboxOperationDto)operation).Settings);
						break;
				}
			}
			
			// Add custom commands
			foreach (CustomCommandOperationDto customCommandOperation in operationsSettings.CustomCommands.Items)
			{
				// A custom command is allowed only when three things hold: its operation entry is
				// enabled, it has a CustomCommandInfo, and that info is not marked Disabled. An
				// entry with null info is skipped rather than allowed.
				if (customCommandOperation.Enabled && customCommandOperation.CustomCommandInfo != null && !customCommandOperation.CustomCommandInfo.Disabled)
				{
					// Commands are recorded by id, so ExecuteCustomCommand ends up holding each
					// qualifying command id that was listed.
					ExecuteCustomCommand.AddAllowedCustomCommand(customCommandOperation.CustomCommandId);
				}
			}
		}


		/// <summary>
		/// Each default hook below follows the same pattern: it validates both arguments, ignores
		/// their contents and sets one operation as allowed. An override can use the DTO or
		/// configuration to decide whether to allow.
		/// </summary>
		protected virtual void InitFromAddMemberOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			AddMember.SetIsAllowed();
		}
		protected virtual void InitFromRemoveMemberOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			RemoveMember.SetIsAllowed();
		}
		/// <summary>
		/// Adding an object to a group is recorded as the AddMember permission rather than as a
		/// separate flag.
		/// </summary>
		protected virtual void InitFromAddToGroupOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			AddMember.SetIsAllowed();
		}
		protected virtual void InitFromDeleteOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			Delete.SetIsAllowed();
		}
		protected virtual void InitFromCreateMailboxOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			CreateMailbox.SetIsAllowed();
		}
		protected virtual void InitFromEnableEmailAddressOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			EnableEmailAddress.SetIsAllowed();
		}
		protected virtual void InitFromEnableAccountOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			EnableAccount.SetIsAllowed();
		}
		protected virtual void InitFromDisableAccountOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			DisableAccount.SetIsAllowed();
		}


		/// <summary>
		/// Subclasses must supply these hooks. InitFromOperations calls them only for enabled
		/// entries, and for Create and Exchange-properties entries it passes the already-cast DTO.
		/// </summary>
		protected abstract void InitFromCopyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration);
		protected abstract void InitFromCreateOperation(CreateOperationDto operation, WebInterfaceConfiguration configuration);
		protected abstract void InitFromModifyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration);
		protected abstract void InitFromEditExchangePropertiesConfiguration(EditExchangePropertiesOperationDto operation, WebInterfaceConfiguration configuration);
		protected abstract void InitFromRenameOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration);

		/// <summary>
		/// AllTypes takes precedence over SpecificTypes. For example, AllTypes true adds every
		/// ConvertMailboxType value and ignores the list, and AllTypes false with a null list adds
		/// nothing.
		/// </summary>
		protected void InitFromConvertMailboxSettings(ConvertMailboxSettingsDto settings)
		{
			ExceptionHelper.ThrowIfNull(settings, nameof(settings));

			if (settings.AllTypes)
			{
				ConvertMailbox.AddAllowedTypes(Enum.GetValues(typeof(Models.Directory.Exchange.ConvertMailboxType)).Cast<Models.Directory.Exchange.ConvertMailboxType>());
			}
			else if (settings.SpecificTypes != null)
			{
				// Only the listed types are added, and earlier additions from other entries are
				// kept because nothing here removes types.
				ConvertMailbox.AddAllowedTypes(settings.SpecificTypes);
			}
		}
	}
}
