/*
 * Normalizes a web interface configuration in place so its operations, custom commands and actions
 * agree with the object types the configuration can show and with the custom commands the
 * directory holds. ModifyConfiguration reads the custom commands once, attaches their details to
 * operation items and actions (adding default items for commands not yet configured), builds a
 * case-insensitive map of possible object types from browsing and form settings, then filters and
 * rebuilds each operation's object-type, grid-view and Exchange recipient settings against that
 * map. It then fills the operation display groups with every standard operation and custom command
 * not already placed, and drops actions whose required object type is empty. The custom command
 * map built first is shared by all later steps, so that step has to come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;

using Ilogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Models.WebApp;
using CustomCommandDto = Daldalio.Adaxes.Models.WebApp.CustomCommandDto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	/// <summary>
	/// Configuration modifier that edits the passed configuration directly and returns nothing; Id
	/// and GetChangesTracker identify it and tell when its input changes.
	/// </summary>
	public class NormalizeActionsAndOperationsModifier : WebUIConfigurationModifier
	{
		private const string identifier = "NormalizeActionsAndOperationsModifier";

		private readonly IAdaxesConfigurationQueries configurationQueries;
		private readonly Ilogger logger;

		/// <summary>
		/// Grid view components an operation may customize, built once per instance in the
		/// constructor and used as the full set that NormalizeOperationGridViewCustomization
		/// narrows per operation type.
		/// </summary>
		private readonly HashSet<GridViewComponent> operationsGridViewComponents;

		/// <summary>
		/// Object types treated as mailboxes by CreateDefaultObjectTypeCustomization; a type
		/// outside this set always gets the ConfigurableByWorker default.
		/// </summary>
		private static readonly HashSet<string> mailboxTypes;
		/// <summary>
		/// Operation types that FilterStandardOperations removes from the configuration.
		/// </summary>
		private static readonly HashSet<OperationType> legacyOperations;
		/// <summary>
		/// Operation types counted as Exchange operations when deciding whether MoveMailbox stays
		/// enabled.
		/// </summary>
		private static readonly HashSet<OperationType> exchangeOperations;
		/// <summary>
		/// The four ordered operation lists below are turned into references and placed, in this
		/// order, into the Primary, General, Exchange and Secondary display groups.
		/// </summary>
		private static readonly OperationType[] primaryGroupOperationTypes;
		private static readonly OperationType[] generalGroupOperationTypes;
		private static readonly OperationType[] exchangeGroupOperationTypes;
		private static readonly OperationType[] secondaryGroupOperationTypes;

		public NormalizeActionsAndOperationsModifier(
			IAdaxesConfigurationQueries configurationQueries,
			Ilogger logger)
		{
			if (configurationQueries == null)
				throw new ArgumentNullException(nameof(configurationQueries));

			this.configurationQueries = configurationQueries;
			this.logger = logger;

			// Built here rather than per call because the set depends only on the
			// GridViewComponent enum.
			operationsGridViewComponents = CreateOperationsGridViewComponents();
		}

		public override string Id => identifier;

		/// <summary>
		/// Returns the custom commands tracker, the same source that GetCustomCommands reads on
		/// each run.
		/// </summary>
		public override IDirectoryChangesTracker GetChangesTracker() => configurationQueries.GetCustomCommandsChangesTracker();

		/// <summary>
		/// Throws on null; any configuration that is not a WebInterfaceConfiguration is left
		/// untouched.
		/// </summary>
		public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
		{
			ExceptionHelper.ThrowIfNull(configuration, nameof(configuration));

			if (configuration is not WebInterfaceConfiguration config)
				return;

			// Read once and shared by the filling and display-data steps, so all of them see the
			// same set of commands.
			Dictionary<Guid, ICustomCommandInfo> customCommands = GetCustomCommands();

			// Must run before NormalizeOperations, because custom command object types are read
			// from the CustomCommandInfo attached here.
			FillCustomCommandsInformation(config, customCommands);

			// Built after filling and before normalizing, since every allowed object type below is
			// checked against this map.
			IDictionary<string, PossibleObjectType> possibleTypes = PossibleObjectType.GetAll(config);

			if (config.Operations != null)
				NormalizeOperations(config.Operations, possibleTypes, customCommands);

			if (config.Actions != null)
				NormalizeActions(config.Actions, config);
		}

		protected Ilogger Logger => logger;

		/// <summary>
		/// Builds an id-keyed map of the directory's custom commands; when two commands share an
		/// id, the first is kept and a warning is logged for the later one.
		/// </summary>
		protected Dictionary<Guid, ICustomCommandInfo> GetCustomCommands()
		{
			ICustomCommandInfo[] commandsInfo = configurationQueries.GetCustomCommandsInfo(false);

			var commandsInfoMap = new Dictionary<Guid, ICustomCommandInfo>(commandsInfo.Length);

			foreach (ICustomCommandInfo commandInfo in commandsInfo)
			{
				if (!commandsInfoMap.TryAdd(commandInfo.Id, commandInfo))
					logger.Warning(10005, commandInfo.Id);
			}

			return commandsInfoMap;
		}

		/// <summary>
		/// Collects every GridViewComponent value except Unspecified whose numeric value is below
		/// 256; values from 256 up are never offered to operations.
		/// </summary>
		private HashSet<GridViewComponent> CreateOperationsGridViewComponents()
		{
			var result = new HashSet<GridViewComponent>();

			foreach (GridViewComponent component in Enum.GetValues(typeof(GridViewComponent)))
			{
				if (component != GridViewComponent.Unspecified && (int)component < 256)
					result.Add(component);
			}

			return result;
		}

		private void FillCustomCommandsInformation(WebInterfaceConfiguration config, Dictionary<Guid, ICustomCommandInfo> map)
		{
			if (config.Operations?.CustomCommands != null)
				FillCustomCommandsInformation(config.Operations.CustomCommands, map);

			if (config.Actions != null)
				FillCustomCommandsInformation(config.Actions, map);
		}

		/// <summary>
		/// Keeps every existing item in its order, attaches command details to items whose id is in
		/// the map, then appends a default item for each mapped command with no item; for example,
		/// items [A, X] with map {A, B} become [A with details, X unchanged, new B].
		/// </summary>
		protected void FillCustomCommandsInformation(CustomCommandsSettingsDto config, Dictionary<Guid, ICustomCommandInfo> map)
		{
			if (config.Items == null)
				return;

			// Ids already matched by an item; a command with several items has details attached to
			// each but is never appended again.
			var handled = new HashSet<Guid>(map.Count);
			var handledOperations = new List<CustomCommandOperationDto>(map.Count);

			foreach (CustomCommandOperationDto operation in config.Items)
			{
				handledOperations.Add(operation);

				Guid commandId = operation.CustomCommandId;
				if (map.TryGetValue(commandId, out ICustomCommandInfo commandInfo))
				{
					operation.CustomCommandInfo = commandInfo.GetDto();
					handled.Add(commandId);
				}
			}

			// Appended items take the settings' DefaultEnabledState and get empty texts, default
			// settings, a non-custom result and a disabled reason.
			foreach (KeyValuePair<Guid, ICustomCommandInfo> command in map)
			{
				if (!handled.Contains(command.Key))
				{
					handledOperations.Add(new CustomCommandOperationDto()
					{
						Enabled = config.DefaultEnabledState,
						CustomCommandId = command.Key,
						CustomCommandInfo = command.Value.GetDto(),
						Settings = new CustomCommandSettingsDto(),
						Result = new OperationResultViewSettingsDto()
						{
							Custom = false,
							SuccessText = new ConfigurableTextDto(),
							ApprovalRequiredText = new ConfigurableTextDto()
						},
						Reason = new OperationReasonViewSettingsDto()
						{
							Enabled = false,
							IntroText = new ConfigurableTextDto()
						},
					});
				}
			}

			config.Items = handledOperations.ToArray();
		}

		/// <summary>
		/// Only attaches details to custom command actions whose id is known; unknown ids and other
		/// action kinds are left as they are and nothing is added or removed.
		/// </summary>
		private void FillCustomCommandsInformation(ActionsSettingsDto config, Dictionary<Guid, ICustomCommandInfo> map)
		{
			foreach (ActionDtoBase action in config.GetActions(false))
			{
				if (action is CustomCommandActionDto customCommandAction)
				{
					Guid commandId = customCommandAction.CustomCommandId;
					if (map.TryGetValue(commandId, out ICustomCommandInfo commandInfo))
					{
						customCommandAction.CustomCommandInfo = commandInfo.GetDto();
					}
				}
			}
		}

		/// <summary>
		/// Standard operations are filtered before they are normalized, so removed operations are
		/// not counted by the MoveMailbox check that receives the whole array.
		/// </summary>
		protected void NormalizeOperations(
			OperationsSettingsDto config,
			IDictionary<string, PossibleObjectType> possibleTypes,
			IDictionary<Guid, ICustomCommandInfo> customCommands)
		{
			if (config.Operations != null)
			{
				config.Operations = FilterStandardOperations(config.Operations);

				NormalizeStandardOperations(config.Operations, possibleTypes);
			}

			if (config.CustomCommands?.Items != null)
			{
				NormalizeCustomCommandsOperations(config.CustomCommands, possibleTypes);
			}

			// A missing display data block is replaced with one that has no groups, so the groups
			// builder always gets an array to start from.
			if (config.DisplayData == null)
				config.DisplayData = new OperationsDisplayDataDto { Groups = [] };

			NormalizeOperationsDisplayData(config.DisplayData, customCommands);
		}

		/// <summary>
		/// Keeps an operation only when its type is a defined OperationType value and not in
		/// legacyOperations, preserving order.
		/// </summary>
		protected OperationDtoBase[] FilterStandardOperations(OperationDtoBase[] operations)
		{
			var filtered = new List<OperationDtoBase>();
			foreach (OperationDtoBase operation in operations)
			{
				if (!legacyOperations.Contains(operation.Type) && Enum.IsDefined(typeof(OperationType), operation.Type))
					filtered.Add(operation);
			}
			return filtered.ToArray();
		}

		protected void NormalizeStandardOperations(OperationDtoBase[] operations, IDictionary<string, PossibleObjectType> possibleTypes)
		{
			foreach (OperationDtoBase operation in operations)
			{
				NormalizeStandardOperation(operation, possibleTypes, operations);
			}
		}

		/// <summary>
		/// Object types are worked out once per operation and used by both the object-type step and
		/// the Exchange recipient step, so the two stay consistent.
		/// </summary>
		protected virtual void NormalizeStandardOperation(OperationDtoBase operation, IDictionary<string, PossibleObjectType> possibleTypes, OperationDtoBase[] allOperations)
		{
			HashSet<string> allowedObjectTypes = GetStandardOperationObjectTypes(operation.Type, possibleTypes);

			NormalizeOperationEnabledState(operation, allOperations);
			NormalizeOperationObjectTypeCustomization(operation, allowedObjectTypes);
			NormalizeOperationGridViewCustomization(operation);

			if (operation is EditExchangePropertiesOperationDto exchangeOperation)
			{
				NormalizeExchangeOperationRecipientSettings(exchangeOperation, allowedObjectTypes);
			}
		}

		/// <summary>
		/// Returns the object types an operation may apply to, either derived from flags of the
		/// possible types or taken from a fixed list narrowed to types present in the map; types
		/// not listed in the switch yield an empty set.
		/// </summary>
		private static HashSet<string> GetStandardOperationObjectTypes(
			OperationType operationType,
			IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			HashSet<string> objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> matchedObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			bool isNewBusinessUnitSupported = false;
			bool isApprovalRequestSupported = false;

			switch (operationType)
			{
				// Derived cases use objectTypes and add every possible type that meets the
				// condition, whatever its spelling in the map.
				case OperationType.Create:
					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (type.HasCreateView)
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				case OperationType.Edit:
					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (type.HasModifyView)
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				case OperationType.Move:
					isNewBusinessUnitSupported = true;

					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "domainDns")
							&& !StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "builtinDomain"))
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				// Fixed-list cases fill matchedObjectTypes instead, which replaces objectTypes
				// after being narrowed to the possible types.
				case OperationType.EditProperties:
				case OperationType.BulkEditProperties:
				case OperationType.EditMyProperties:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
					});
					break;

				case OperationType.EditExchangeProperties:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"adm-RoomMailbox",
					});
					break;

				case OperationType.AddBuildingName:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
					});
					break;

				case OperationType.DisableMailboxAccess:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"computer",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
						"msDS-ManagedServiceAccount",
						"msDS-GroupManagedServiceAccount",
						"msDS-DelegatedManagedServiceAccount",
					});
					break;

				case OperationType.EnableMailboxAccess:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"computer",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
						"msDS-ManagedServiceAccount",
						"msDS-GroupManagedServiceAccount",
						"msDS-DelegatedManagedServiceAccount",
					});
					break;

				case OperationType.EditMailProperties:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"contact",
						"inetOrgPerson",
						"group",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
					});
					break;

				case OperationType.ResetDeviceAccount:
					matchedObjectTypes.Add("computer");
					break;

				case OperationType.AssignLicenses:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact",
					});
					break;

				// Browse needs a container that also has a details view; Delete below checks only
				// that the type is a container.
				case OperationType.Browse:
					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (type.IsContainer && type.HasDetailsView)
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				case OperationType.Delete:
					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (type.IsContainer)
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				case OperationType.RestoreDeletedObject:
					isNewBusinessUnitSupported = true;
					isApprovalRequestSupported = true;

					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "domainDns")
							&& !StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "builtinDomain"))
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				// DisableOrEnable excludes computer in addition to the two domain types that Move
				// and RestoreDeletedObject exclude.
				case OperationType.DisableOrEnable:
					isNewBusinessUnitSupported = true;

					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "computer")
							&& !StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "domainDns")
							&& !StringComparer.OrdinalIgnoreCase.Equals(type.ObjectType, "builtinDomain"))
						{
							objectTypes.Add(type.ObjectType);
						}
					}
					break;

				case OperationType.Rename:
					isNewBusinessUnitSupported = true;

					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						objectTypes.Add(type.ObjectType);
					}
					break;

				case OperationType.ResetPassword:
					isNewBusinessUnitSupported = true;
					isApprovalRequestSupported = true;

					foreach (PossibleObjectType type in possibleObjectTypes.Values)
					{
						objectTypes.Add(type.ObjectType);
					}
					break;

				case OperationType.ChangePassword:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"contact",
						"group",
						"adm-WebUIMyAccount",
					});
					break;

				case OperationType.AddBuildingNameMy:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
					});
					break;

				case OperationType.EditMailbox:
				case OperationType.EditMyMailbox:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
					});
					break;

				case OperationType.AddToGroup:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"contact",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
					});
					break;

				case OperationType.AddGroupToGroups:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact",
						"group",
					});
					break;

				case OperationType.AddMembers:
					matchedObjectTypes.Add("group");
					break;

				case OperationType.DeleteMailbox:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact",
						"group",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
					});
					break;

				case OperationType.ConfigurePowerShellFeatures:
					matchedObjectTypes.UnionWith(new[]
					{
						"user",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox",
					});
					break;
			}

			// The count is checked before narrowing, so a fixed list with no type present in the
			// map still replaces objectTypes and gives an empty set; for example,
			// EditExchangeProperties with possible types {user, group} gives {user}.
			if (matchedObjectTypes.Count > 0)
			{
				foreach (string matchedObjectType in matchedObjectTypes)
				{
					if (!possibleObjectTypes.ContainsKey(matchedObjectType))
						matchedObjectTypes.Remove(matchedObjectType);
				}

				objectTypes = matchedObjectTypes;
			}

			// These two types are added even when they are not in the possible types map, and only
			// for operations that set the flags above.
			if (isNewBusinessUnitSupported)
				objectTypes.Add("adm-BusinessUnit");

			if (isApprovalRequestSupported)
				objectTypes.Add("adm-ApprovalRequest");

			return objectTypes;
		}

		/// <summary>
		/// Custom command items get object-type and grid-view normalization but no enabled-state or
		/// Exchange recipient step.
		/// </summary>
		private void NormalizeCustomCommandsOperations(CustomCommandsSettingsDto settings, IDictionary<string, PossibleObjectType> possibleTypes)
		{
			foreach (CustomCommandOperationDto operation in settings.Items)
			{
				HashSet<string> allowedObjectTypes = GetCustomCommandOperationObjectTypes(operation.CustomCommandInfo, possibleTypes);

				NormalizeOperationObjectTypeCustomization(operation, allowedObjectTypes);
				NormalizeOperationGridViewCustomization(operation);
			}
		}

		/// <summary>
		/// Keeps the command's object types that exist in the map; the lookup is case-insensitive
		/// because the map uses an ignore-case comparer, while the spelling added is the command's
		/// own.
		/// </summary>
		private static HashSet<string> GetCustomCommandOperationObjectTypes(CustomCommandDto commandInfo, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			var objectTypes = new HashSet<string>();

			foreach (string type in commandInfo.ObjectTypes)
			{
				if (possibleObjectTypes.TryGetValue(type , out _))
				{
					objectTypes.Add(type);
				}
			}

			return objectTypes;
		}

		/// <summary>
		/// MoveMailbox is switched off only when Exchange operations exist and none of them is
		/// enabled; with no Exchange operation at all, or with one enabled, it stays as configured.
		/// </summary>
		private static void NormalizeOperationEnabledState(OperationDtoBase operation, OperationDtoBase[] allOperations)
		{
			if (operation.Type == OperationType.MoveMailbox && operation.Enabled && HasAtLeastOneExchangeOperation(allOperations) && !HasAtLeastOneExchangeOperationEnabled(allOperations))
			{
				operation.Enabled = false;
			}
		}

		private static bool HasAtLeastOneExchangeOperationEnabled(IEnumerable<OperationDtoBase> operationsDto)
		{
			foreach (OperationDtoBase operation in operationsDto)
			{
				if (exchangeOperations.Contains(operation.Type) && operation.Enabled)
					return true;
			}

			return false;
		}

		private static bool HasAtLeastOneExchangeOperation(IEnumerable<OperationDtoBase> operationsDto)
		{
			foreach (OperationDtoBase operation in operationsDto)
			{
				if (exchangeOperations.Contains(operation.Type))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the customizations in the order of the allowed types: the first existing entry
		/// matching a type ignoring case is reused, entries for types no longer allowed are
		/// dropped, and missing types get a default.
		/// </summary>
		private void NormalizeOperationObjectTypeCustomization(OperationDtoBase operation, HashSet<string> allowedObjectTypes)
		{
			var result = new List<OperationObjectTypeCustomizationDto>();

			foreach (string objectType in allowedObjectTypes)
			{
				OperationObjectTypeCustomizationDto? objectTypeCustomization = null;

				if (operation.ObjectTypeCustomizations != null)
				{
					foreach (OperationObjectTypeCustomizationDto item in operation.ObjectTypeCustomizations)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(item.ObjectType, objectType))
						{
							objectTypeCustomization = item;
							break;
						}
					}
				}

				// Defaults read operation.ObjectTypeCustomizations, which still holds the old
				// array here because it is replaced only after the loop, so borrowing sees the
				// configured user entry.
				if (objectTypeCustomization == null)
					objectTypeCustomization = CreateDefaultObjectTypeCustomization(operation, objectType);

				result.Add(objectTypeCustomization);
			}

			operation.ObjectTypeCustomizations = result.ToArray();
		}

		/// <summary>
		/// Builds the default display mode for a newly allowed type: non-mailbox types and
		/// operations not listed below get ConfigurableByWorker; enable and disable mailbox access
		/// hide mailbox types; listed general operations copy the user type's mode.
		/// </summary>
		private static OperationObjectTypeCustomizationDto CreateDefaultObjectTypeCustomization(OperationDtoBase operation, string objectType)
		{
			bool borrowUserDisplayMode = false;
			OperationDisplayMode displayMode = OperationDisplayMode.ConfigurableByWorker;

			if (!mailboxTypes.Contains(objectType))
				return new OperationObjectTypeCustomizationDto { ObjectType = objectType, DisplayMode = displayMode };

            switch (operation.Type)
			{
				case OperationType.EnableMailboxAccess:
				case OperationType.DisableMailboxAccess:
					displayMode = OperationDisplayMode.Hidden;
					break;

				case OperationType.Edit:
				case OperationType.DisableOrEnable:
				case OperationType.DeleteMailbox:
				case OperationType.Rename:
				case OperationType.ResetPassword:
				case OperationType.RestoreDeletedObject:
				case OperationType.Move:
					borrowUserDisplayMode = true;
					break;

				// For mail and mailbox editing only adm-LinkedMailbox copies the user mode; any
				// other mailbox type is hidden.
				case OperationType.EditMailProperties:
				case OperationType.EditMailbox:
				case OperationType.EditMyMailbox:
					if (objectType.Equals("adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
						borrowUserDisplayMode = true;
					else
						displayMode = OperationDisplayMode.Hidden;
					break;
			}

			// If no user entry exists the mode stays ConfigurableByWorker; for example, Rename
			// with a user entry set to Hidden gives a new mailbox-type entry the mode Hidden.
			if (borrowUserDisplayMode)
			{
				// Search for user's customization.
				OperationObjectTypeCustomizationDto? userCustomization = null;

				if (operation.ObjectTypeCustomizations != null)
				{
					// The loop does not stop at a match, so with several user entries the last one
					// supplies the mode.
					foreach (OperationObjectTypeCustomizationDto item in operation.ObjectTypeCustomizations)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(item.ObjectType, "user"))
						{
							userCustomization = item;
						}
					}
				}

				// Borrow settings.
				if (userCustomization != null)
				{
					displayMode = userCustomization.DisplayMode;
				}
			}

			return new OperationObjectTypeCustomizationDto { ObjectType = objectType, DisplayMode = displayMode };
		}

		/// <summary>
		/// Chooses the allowed grid view components per operation type, then rebuilds the
		/// customizations in that set's order, reusing the first existing entry per component and
		/// giving new ones ConfigurableByWorker.
		/// </summary>
		private void NormalizeOperationGridViewCustomization(OperationDtoBase operation)
		{
			var allowedGridViewComponents = new HashSet<GridViewComponent>();

			switch (operation.Type)
			{
				case OperationType.Rename:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component != GridViewComponent.Mailbox)
							allowedGridViewComponents.Add(component);
					}
					break;

				case OperationType.ChangeLanguage:
				case OperationType.EditDisplaySettings:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component is not GridViewComponent.Organization and not GridViewComponent.Office)
							allowedGridViewComponents.Add(component);
					}
					break;

				case OperationType.ResetDeviceAccount:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component is not GridViewComponent.Organization
							and not GridViewComponent.Office
							and not GridViewComponent.Geography)
						{
							allowedGridViewComponents.Add(component);
						}
					}
					break;

				case OperationType.DisableMailboxAccess:
				case OperationType.EnableMailboxAccess:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component != GridViewComponent.Geography)
							allowedGridViewComponents.Add(component);
					}
					break;

				case OperationType.EditExchangeProperties:
				case OperationType.AddToGroup:
				case OperationType.AddBuildingName:
				case OperationType.EditMyProperties:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component != GridViewComponent.Geography && component != GridViewComponent.Address)
							allowedGridViewComponents.Add(component);
					}
					break;

				case OperationType.AddBuildingNameMy:
				case OperationType.EditMailbox:
				case OperationType.EditMyMailbox:
				case OperationType.AssignLicenses:
				case OperationType.ConfigurePowerShellFeatures:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component != GridViewComponent.Address && component != GridViewComponent.Geography)
							allowedGridViewComponents.Add(component);
					}
					break;

				// ManageMemberships keeps only MemberOfSection, and only if that value is among
				// the operation components.
				case OperationType.ManageMemberships:
					foreach (GridViewComponent component in operationsGridViewComponents)
					{
						if (component == GridViewComponent.MemberOfSection)
							allowedGridViewComponents.Add(component);
					}
					break;

				// These operations get an empty set, so their grid view customizations end up as
				// an empty array.
				case OperationType.Browse:
				case OperationType.EditProperties:
				case OperationType.Delete:
				case OperationType.BulkEditProperties:
				case OperationType.ChangePassword:
					break;

				// Any type not named above, custom commands included, gets a copy of all operation
				// components.
				default:
					allowedGridViewComponents = new HashSet<GridViewComponent>(operationsGridViewComponents);
					break;
			}

			// Adding all supported to make possible toggling UI elements.
			var result = new List<OperationGridViewCustomizationDto>();

			// Entries for components outside the allowed set are not copied, so this step also
			// removes them.
			foreach (GridViewComponent component in allowedGridViewComponents)
			{
				OperationGridViewCustomizationDto? componentCustomization = null;

				if (operation.GridViewCustomizations != null)
				{
					foreach (OperationGridViewCustomizationDto item in operation.GridViewCustomizations)
					{
						if (item.GridViewComponent == component)
						{
							componentCustomization = item;
							break;
						}
					}
				}

				if (componentCustomization == null)
				{
					componentCustomization = new OperationGridViewCustomizationDto()
					{
						GridViewComponent = component,
						DisplayMode = OperationDisplayMode.ConfigurableByWorker
					};
				}

				result.Add(componentCustomization);
			}

			operation.GridViewCustomizations = result.ToArray();
		}

		/// <summary>
		/// Keeps a recipient type setting only if at least one object type it maps to is allowed
		/// for the operation; for example, with allowed types {user}, UserMailbox stays and
		/// RoomMailbox is dropped.
		/// </summary>
		private static void NormalizeExchangeOperationRecipientSettings(EditExchangePropertiesOperationDto operation, HashSet<string> allowedObjectTypes)
		{
			var result = new List<ExchangePropertiesSettingsRecipientTypeDto>();

			foreach (ExchangePropertiesSettingsRecipientTypeDto recipientTypeSetting in operation.RecipientTypeSettings)
			{
				HashSet<string> objectTypes = GetObjectTypesForRecipientTypes(recipientTypeSetting.RecipientType);

				// Changes only the fresh set returned for this setting, so the allowed set itself
				// is not altered.
				objectTypes.IntersectWith(allowedObjectTypes);

				if (objectTypes.Count > 0)
				{
					result.Add(recipientTypeSetting);
				}
			}

			operation.RecipientTypeSettings = result.ToArray();
		}

		/// <summary>
		/// Maps an Exchange recipient type to the object types it covers, ignoring case; a type not
		/// handled here maps to an empty set, so its setting is always removed.
		/// </summary>
		private static HashSet<string> GetObjectTypesForRecipientTypes(ExchangePropertiesRecipientType recipientType)
		{
			var objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			switch (recipientType)
			{
				case ExchangePropertiesRecipientType.UserMailbox:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
					});
					break;
				case ExchangePropertiesRecipientType.MailEnabledUser:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
					});
					break;
				case ExchangePropertiesRecipientType.MailEnabledContact:
					objectTypes.Add("contact");
					break;
				case ExchangePropertiesRecipientType.MailEnabledGroup:
					objectTypes.Add("group");
					break;
				case ExchangePropertiesRecipientType.DynamicDistributionGroup:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact",
					});
					break;
				case ExchangePropertiesRecipientType.RoomMailbox:
					objectTypes.Add("adm-RoomMailbox");
					break;
				case ExchangePropertiesRecipientType.EquipmentMailbox:
					objectTypes.Add("adm-EquipmentMailbox");
					break;
				case ExchangePropertiesRecipientType.SharedMailbox:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
					});
					break;
				case ExchangePropertiesRecipientType.LinkedMailbox:
					objectTypes.Add("adm-LinkedMailbox");
					break;
			}

			return objectTypes;
		}

		/// <summary>
		/// Keeps the existing groups and their contents, then places each standard operation and
		/// each custom command that is not yet in any group into its default group, creating the
		/// group at the end of the list when missing.
		/// </summary>
		private void NormalizeOperationsDisplayData(OperationsDisplayDataDto data, IDictionary<Guid, ICustomCommandInfo> customCommandsDict)
		{
			var groupsBuilder = new OperationsDisplayDataGroupsBuilder(data.Groups);

			// Primary group
			OperationRefDto[] primaryGroupOperations = CreateOperationRefs(primaryGroupOperationTypes);
			groupsBuilder.TryAddToGroup(primaryGroupOperations, "Primary");

			// General group
			OperationRefDto[] generalGroupOperations = CreateOperationRefs(generalGroupOperationTypes);
			groupsBuilder.TryAddToGroup(generalGroupOperations, "General");

			// Exchange group
			OperationRefDto[] exchangeGroupOperations = CreateOperationRefs(exchangeGroupOperationTypes);
			groupsBuilder.TryAddToGroup(exchangeGroupOperations, "Exchange");

			// Custom commands group
			var customCommands = new List<CustomCommandDto>();
			foreach (var item in customCommandsDict)
			{
				customCommands.Add(item.Value.GetDto());
			}
			customCommands.Sort(CustomCommandComparer.Instance);

			OperationRefDto[] customCommandsGroupOperations = CreateOperationRefs(customCommands);
			groupsBuilder.TryAddToGroup(customCommandsGroupOperations, "Custom commands");

			// Secondary group
			OperationRefDto[] secondaryGroupOperations = CreateOperationRefs(secondaryGroupOperationTypes);
			groupsBuilder.TryAddToGroup(secondaryGroupOperations, "Secondary");

			// Existing groups come first in their own order, followed by any new groups in the
			// order they were first needed above.
			data.Groups = groupsBuilder.Build();
		}

		/// <summary>
		/// Makes one reference per operation type, preserving the order of the list.
		/// </summary>
		private OperationRefDto[] CreateOperationRefs(IList<OperationType> operationTypes)
		{
			var refs = new OperationRefDto[operationTypes.Count];
			for (int i = 0; i < operationTypes.Count; i++)
			{
				refs[i] = new OperationRefDto
				{
					OperationType = operationTypes[i]
				};
			}
			return refs;
		}

		/// <summary>
		/// Custom command references all use the CustomCommand type and tell commands apart by id.
		/// </summary>
		private OperationRefDto[] CreateOperationRefs(IList<CustomCommandDto> customCommands)
		{
			var refs = new OperationRefDto[customCommands.Count];
			for (int i = 0; i < customCommands.Count; i++)
			{
				refs[i] = new OperationRefDto
				{
					OperationType = OperationType.CustomCommand,
					CustomCommandId = customCommands[i].Id
				};
			}
			return refs;
		}

		#region Actions normalization

		/// <summary>
		/// Returns false to drop an action: create, modify, copy and view actions need a non-empty
		/// object type, and each cast assumes the action class matches its Type.
		/// </summary>
		protected virtual bool NormalizeAction(ActionDtoBase action, WebInterfaceConfiguration wholeConfig)
		{
			// Remove actions with incorrect configuration.
			switch (action.Type)
			{
				case ActionType.Create:
					return !string.IsNullOrEmpty(((CreateObjectActionDto)action).ObjectType);
				case ActionType.Modify:
					return !string.IsNullOrEmpty(((ModifyObjectActionDto)action).ObjectType);
				case ActionType.Copy:
					return !string.IsNullOrEmpty(((CopyObjectActionDto)action).ObjectType);
				case ActionType.View:
					return !string.IsNullOrEmpty(((ViewObjectActionDto)action).ObjectType);

				case ActionType.EditExchangeProperties:
					return NormalizeAction((ModifyExchangePropertiesActionDto)action);

				default:
					return true;
			}
		}

		/// <summary>
		/// Moves legacy Parameters into a customization that overrides defaults when none exists,
		/// then clears Parameters either way; an existing customization is kept and the parameters
		/// are discarded.
		/// </summary>
		private bool NormalizeAction(ModifyExchangePropertiesActionDto action)
		{
			if (action.ParametersCustomization == null)
			{
				action.ParametersCustomization = new ExchangePropertiesSettingsCustomizationDto()
				{
					OverrideDefaults = true,
					CustomizedValue = action.Parameters,
				};
			}

			action.Parameters = null;

			return true;
		}

		/// <summary>
		/// Filters the group's actions through NormalizeAction; this implementation always keeps
		/// the group itself.
		/// </summary>
		protected virtual bool NormalizeActionGroup(ActionGroupDto group, WebInterfaceConfiguration wholeConfig)
		{
			var resultingActions = new List<ActionDtoBase>();

			foreach (ActionDtoBase action in group.Actions)
			{
				if (NormalizeAction(action, wholeConfig))
				{
					resultingActions.Add(action);
				}
			}

			group.Actions = resultingActions.ToArray();
			return true;
		}

		/// <summary>
		/// Normalizes ungrouped actions and grouped actions separately, replacing each array with
		/// the kept items in their original order.
		/// </summary>
		private void NormalizeActions(ActionsSettingsDto config, WebInterfaceConfiguration wholeConfig)
		{
			if (config.Actions != null)
			{
				var resultingActions = new List<ActionDtoBase>();

				foreach (var action in config.Actions)
				{
					if (NormalizeAction(action, wholeConfig))
					{
						resultingActions.Add(action);
					}
				}

				config.Actions = resultingActions.ToArray();
			}

			if (config.Groups != null)
			{
				var resultingGroups = new List<ActionGroupDto>();

				foreach (var group in config.Groups)
				{
					if (NormalizeActionGroup(group, wholeConfig))
					{
						resultingGroups.Add(group);
					}
				}

				config.Groups = resultingGroups.ToArray();
			}
		}

		#endregion

		/// <summary>
		/// Describes one object type the interface knows: whether it is a container and which
		/// default forms or views have sections.
		/// </summary>
		protected class PossibleObjectType
		{
			private string objectType;
			private bool isContainer;
			private bool hasDetailsView;
			private bool hasCreateView;
			private bool hasModifyView;
			private bool hasRenameView;

			public PossibleObjectType(string objectType, bool isContainer)
			{
				this.objectType = objectType;
				this.isContainer = isContainer;

				hasDetailsView = false;
				hasCreateView = false;
				hasModifyView = false;
				hasRenameView = false;
			}

			public string ObjectType => objectType;

			public bool IsContainer
			{
				get => isContainer;
				set => isContainer = value;
			}

			public bool HasDetailsView
			{
				get => hasDetailsView;
				set => hasDetailsView = value;
			}

			public bool HasCreateView
			{
				get => hasCreateView;
				set => hasCreateView = value;
			}

			public bool HasModifyView
			{
				get => hasModifyView;
				set => hasModifyView = value;
			}

			public bool HasRenameView
			{
				get => hasRenameView;
				set => hasRenameView = value;
			}

			/// <summary>
			/// Browsing filter types are added first, then form and view types, all keyed without
			/// regard to case; a configuration with neither gives an empty map.
			/// </summary>
			public static IDictionary<string, PossibleObjectType> GetAll(WebInterfaceConfiguration configuration)
			{
				var map = new Dictionary<string, PossibleObjectType>(StringComparer.OrdinalIgnoreCase);

				if (configuration.BrowsingFilter?.ObjectTypes != null)
				{
					AddTypesFromBrowsingFilter(configuration.BrowsingFilter.ObjectTypes, map);
				}

				if (configuration.FormsAndViews?.ObjectTypes != null)
				{
					AddTypesFromFormAndView(configuration.FormsAndViews.ObjectTypes, map);
				}

				return map;
			}

			/// <summary>
			/// A repeated type takes the IsContainer value of its last entry.
			/// </summary>
			private static void AddTypesFromBrowsingFilter(IEnumerable<BrowsingObjectTypeSettingsDto> objectTypes, IDictionary<string, PossibleObjectType> map)
			{
				foreach (BrowsingObjectTypeSettingsDto objectType in objectTypes)
				{
					if (!map.TryGetValue(objectType.ObjectType, out PossibleObjectType? info))
					{
						map.Add(objectType.ObjectType, new PossibleObjectType(objectType.ObjectType, objectType.IsContainer));
					}
					else
					{
						info.IsContainer = objectType.IsContainer;
					}
				}

				// Ensures domainDns is present as a container whenever a browsing filter list
				// exists, even an empty one.
				if (!map.TryGetValue("domainDns", out _))
				{
					map.Add("domainDns", new PossibleObjectType("domainDns", true));
				}
			}

			/// <summary>
			/// Types first seen here are not containers; a view flag is true when the default form
			/// or view has at least one section, and a repeated type takes the values of its last
			/// entry.
			/// </summary>
			public static void AddTypesFromFormAndView(IEnumerable<ObjectTypeConfigurationDto> objectTypes, IDictionary<string, PossibleObjectType> map)
			{
				foreach (ObjectTypeConfigurationDto objectType in objectTypes)
				{
					if (!string.IsNullOrEmpty(objectType.ObjectType))
					{
						if (!map.TryGetValue(objectType.ObjectType, out PossibleObjectType? possibleType))
						{
							possibleType = new PossibleObjectType(
								objectType.ObjectType,
								false);

							map.Add(objectType.ObjectType, possibleType);
						}

						possibleType.HasCreateView = !objectType.CreateForm.Default.Sections.IsNullOrEmpty();
						possibleType.HasDetailsView = !objectType.ObjectView.Default.Sections.IsNullOrEmpty();
						possibleType.HasModifyView = !objectType.ModifyForm.Default.Sections.IsNullOrEmpty();
						possibleType.HasRenameView = !objectType.RenameForm.Default.Sections.IsNullOrEmpty();
					}
				}
			}
		}

		/// <summary>
		/// Holds a builder per display group so each operation can be placed at most once across
		/// all groups.
		/// </summary>
		private class OperationsDisplayDataGroupsBuilder
		{
			private List<OperationGroupBuilder> groupsBuilders = new();

			public OperationsDisplayDataGroupsBuilder(OperationGroupDto[] groups)
			{
				foreach (OperationGroupDto group in groups)
				{
					groupsBuilders.Add(new OperationGroupBuilder(group));
				}
			}

			public OperationGroupDto[] Build()
			{
				var result = new List<OperationGroupDto>();

				foreach (OperationGroupBuilder groupBuilder in groupsBuilders)
				{
					result.Add(groupBuilder.Build());
				}

				return result.ToArray();
			}

			public void TryAddToGroup(OperationRefDto[] operations, string groupName)
			{
				foreach (var operation in operations)
				{
					TryAddToGroup(operation, groupName);
				}
			}

			/// <summary>
			/// Skips an operation already present in any group, which keeps its configured
			/// placement; otherwise it goes into the first group whose name matches ignoring case.
			/// </summary>
			private void TryAddToGroup(OperationRefDto operation, string groupName)
			{
				if (IsOperationAlreadyInGroup(operation))
					return;

				OperationGroupBuilder? targetGroupBuilder = null;

				foreach (var groupBuilder in groupsBuilders)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(groupBuilder.Name, groupName))
					{
						targetGroupBuilder = groupBuilder;
						break;
					}
				}

				if (targetGroupBuilder == null)
				{
					targetGroupBuilder = CreateOperationBuilder(groupName);
					groupsBuilders.Add(targetGroupBuilder);
				}

				targetGroupBuilder.AddOperation(operation);
			}

			private bool IsOperationAlreadyInGroup(OperationRefDto operation)
			{
				foreach (var groupBuilder in groupsBuilders)
				{
					if (groupBuilder.IsOperationExist(operation))
						return true;
				}

				return false;
			}

			/// <summary>
			/// Only the Exchange group gets a title when created; every other name, known or not,
			/// gets a builder with no title.
			/// </summary>
			private OperationGroupBuilder CreateOperationBuilder(string groupName)
			{
				switch (groupName)
				{
					case "Exchange":
						return new OperationGroupBuilder(groupName, "Configuration.Exchange");

					case "Primary":
					case "General":
					case "Custom commands":
					case "Secondary":
					default:
						return new OperationGroupBuilder(groupName);
				}
			}
		}

		/// <summary>
		/// Collects the references for one group, skipping repeats by operation type or by custom
		/// command id.
		/// </summary>
		private class OperationGroupBuilder
		{
			private readonly string groupName;
			private readonly string groupTitle;

			private HashSet<OperationType> existingOperations = new HashSet<OperationType>();
			private HashSet<Guid> existingCustomCommands = new HashSet<Guid>();

			private List<OperationRefDto> items = new List<OperationRefDto>();

			public OperationGroupBuilder(string name, string? title = null, OperationRefDto[]? items = null)
			{
				groupName = name;
				groupTitle = title;

				if (items != null)
				{
					foreach (var item in items)
					{
						AddOperation(item);
					}
				}
			}

			public OperationGroupBuilder(OperationGroupDto group)
			{
				groupName = group.Name;
				groupTitle = group.Title;

				if (group.Operations != null)
				{
					foreach (var item in group.Operations)
					{
						AddOperation(item);
					}
				}
			}

			public string Name => groupName;

			/// <summary>
			/// A custom command reference with no id is looked up as Guid.Empty, the same key
			/// AddOperation stores for it.
			/// </summary>
			public bool IsOperationExist(OperationRefDto item)
			{
				if (item.OperationType == OperationType.CustomCommand)
				{
					Guid customCommandId = item.CustomCommandId ?? Guid.Empty;
					return existingCustomCommands.Contains(customCommandId);
				}

				return existingOperations.Contains(item.OperationType);
			}

			/// <summary>
			/// Null items are ignored; for standard operations only the first reference of each
			/// type is kept, and for custom commands only the first reference of each id.
			/// </summary>
			public void AddOperation(OperationRefDto item)
			{
				if (item == null)
					return;

				if (item.OperationType == OperationType.CustomCommand)
				{
					Guid customCommandId = item.CustomCommandId ?? Guid.Empty;
					if (!existingCustomCommands.Contains(customCommandId))
					{
						items.Add(item);
						existingCustomCommands.Add(item.CustomCommandId ?? Guid.Empty);
					}
				}
				else
				{
		            if (!existingOperations.Contains(item.OperationType))
                    {
				        items.Add(item);
				        existingOperations.Add(item.OperationType);
					}
				}
			}

			public OperationGroupDto Build()
			{
				return new OperationGroupDto
				{
					Name = groupName,
					Title = groupTitle,
					Operations = items.ToArray()
				};
			}
		}

		/// <summary>
		/// Orders custom commands by the rank of their first object type, then by name ignoring
		/// case in the current culture; a null command sorts first.
		/// </summary>
		private class CustomCommandComparer : IComparer<CustomCommandDto>
		{
			public static readonly CustomCommandComparer Instance = new CustomCommandComparer();

			public int Compare(CustomCommandDto? x, CustomCommandDto? y)
			{
				if (x == null)
					return -1;

				if (y == null)
					return 1;

				var result = ObjectTypeComparer.Instance.Compare(x.ObjectTypes[0], y.ObjectTypes[0]);
				if (result == 0)
				{
					result = StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name);
				}

				return result;
			}
		}

		/// <summary>
		/// Ranks object types by their position in the list below; types not in the list rank after
		/// all listed ones and tie with each other.
		/// </summary>
		private class ObjectTypeComparer : IComparer<string>
		{
			public static readonly ObjectTypeComparer Instance = new ObjectTypeComparer();

			private readonly string[] objectTypesOrder = new[]
			{
				"user",
				"group",
				"computer",
				"contact",
				"organizationalUnit",
				"container",
				"domainDns",
				"adm-LinkedMailbox",
				"adm-RoomMailbox",
				"adm-EquipmentMailbox",
				"adm-PublicFolderMailbox",
				"printQueue",
				"volume",
				"msDS-DelegatedManagedServiceAccount",
				"msDS-ManagedServiceAccount",
				"msDS-GroupManagedServiceAccount",
				"inetOrgPerson",
			};

			/// <summary>
			/// Values equal ignoring case, or both null or empty, compare as equal; otherwise a
			/// null or empty value sorts first.
			/// </summary>
			public int Compare(string? x, string? y)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(x ?? string.Empty, y ?? string.Empty))
					return 0;

				if (string.IsNullOrEmpty(x))
					return -1;

				if (string.IsNullOrEmpty(y))
					return 1;

				// The position lookup matches exact spelling, while the equality check above
				// ignores case.
				int xIndex = Array.IndexOf(objectTypesOrder, x);
				if (xIndex == -1)
					xIndex = int.MaxValue;

				int aIndex = Array.IndexOf(objectTypesOrder, y);
				if (aIndex == -1)
					aIndex = int.MaxValue;

				// Both indices lie between 0 and int.MaxValue, so the difference cannot overflow;
				// for example, group (1) against user (0) gives 1, placing group after user.
				if (xIndex != aIndex)
					return xIndex - aIndex;

				return 0;
			}
		}
	}
}
