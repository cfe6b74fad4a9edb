/*
 * Adds custom command information to a web interface configuration: command descriptions,
 * object-type and grid-view customizations, and optional parameter validation. ModifyConfiguration
 * builds a map of custom commands keyed by ID. It then rebuilds the custom-command part of the
 * operations settings, and finally attaches command data to standalone actions and to actions
 * inside groups. Object-type customizations come from intersecting each command's object types
 * with the types the configuration knows. Grid-view components are then filtered by the kind of
 * object the command targets. The defaults built in the constructor are shared by every call, and
 * the supplied configuration is changed in place.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public class CustomCommandOperationModifier : WebUIConfigurationModifier
	{
		/// <summary>
		/// Value returned by Id, identifying this modifier.
		/// </summary>
		private const string Identifier = "CustomCommandOperationModifier";

		private readonly IAdaxesConfigurationQueries configurationQueriesWrapper;
		private readonly ILogger logger;
		/// <summary>
		/// One CustomizationEnabled entry per enum name, filled once in the constructor. It is used
		/// for any command whose operation entry has no stored grid-view customizations.
		/// </summary>
		private readonly List<OperationGridViewCustomizationDto> defaultGridViewCustomizations = new List<OperationGridViewCustomizationDto>();
		/// <summary>
		/// When false, parameter values are attached but no ValidationError is computed.
		/// </summary>
		private readonly bool isValidateParameters;

		public CustomCommandOperationModifier(
			IAdaxesConfigurationQueries configurationQueriesWrapper,
			ILogger logger,
			bool isValidateParameters)
		{
			if (configurationQueriesWrapper == null)
			{
				throw new ArgumentNullException(nameof(configurationQueriesWrapper));
			}

			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}

			this.configurationQueriesWrapper = configurationQueriesWrapper;
			this.logger = logger;
			this.isValidateParameters = isValidateParameters;

			Type gridViewComponentEnumType = typeof(GridViewComponent);
			foreach (string gridViewComponent in Enum.GetNames(gridViewComponentEnumType))
			{
				var componentValue = (GridViewComponent) Enum.Parse(gridViewComponentEnumType, gridViewComponent);
				// Values of 256 and above are skipped here, matching the user-defined cutoff that
				// ModifyGridViewCustomization applies.
				if (componentValue != GridViewComponent.None && (int) componentValue < 256)
				{
					defaultGridViewCustomizations.Add(
						new OperationGridViewCustomizationDto
						{
							GridViewComponent = componentValue,
							DisplayMode = OperationDisplayMode.CustomizationEnabled
						});
				}
			}
		}

		public override string Id
		{
			get
			{
				return Identifier;
			}
		}

		/// <summary>
		/// The tracker comes from the custom command queries, the same source that
		/// ModifyConfiguration reads.
		/// </summary>
		public override IDirectoryChangesTracker GetChangesTracker()
		{
			return configurationQueriesWrapper.GetCustomCommandsChangesTracker();
		}

		public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			// Any other configuration type is left unchanged without error.
			var webInterfaceConfig = configuration as WebInterfaceConfiguration;
			if (webInterfaceConfig == null)
			{
				// Only web interface configuration should be modified
				return;
			}

			// Commands are fetched once per call, and the resulting map is shared by operations,
			// actions and groups.
			ICustomCommandInfo[] commands = configurationQueriesWrapper.GetCustomCommandsInfo(false);
			var commandsMap = new Dictionary<Guid, ICustomCommandInfo>(commands.Length);
			foreach (ICustomCommandInfo command in commands)
			{
				// The first command with a given ID wins, and later duplicates are only logged.
				if (commandsMap.ContainsKey(command.Id))
				{
					logger.Warning(
						"There are more than one custom command with the same ID {0} found.",
						command.Id);
				}
				else
				{
					commandsMap.Add(command.Id, command);
				}
			}

			AddInformationToOperations(webInterfaceConfig, commandsMap);
			AddInformationToActions(commandsMap, webInterfaceConfig.Actions.Actions);
			AddInformationToActionGroups(commandsMap, webInterfaceConfig.Actions.Groups);
		}

		private void AddInformationToActions(Dictionary<Guid, ICustomCommandInfo> customCommandWrappersMap, IEnumerable<ActionDtoBase> actions)
		{
			if (actions == null)
			{
				return;
			}

			foreach (ActionDtoBase action in actions)
			{
				// Actions whose command ID is not in the map keep their existing
				// CustomCommandInfo, and their parameters are not validated.
				if (action.Type == ActionType.CustomCommand)
				{
					var customAction = (CustomCommandActionDto) action;
					ICustomCommandInfo commandInfo;
					if (!customCommandWrappersMap.TryGetValue(customAction.CustomCommandId, out commandInfo))
					{
						continue;
					}

					// GetDto is called again for each action, so every action gets its own call
					// result.
					customAction.CustomCommandInfo = commandInfo.GetDto();

					// Validate only those parameters that are overridden
					if (isValidateParameters && customAction.SettingsCustomization.OverrideDefaults)
					{
						ValidateCustomCommandParameters(
							customAction.SettingsCustomization.CustomizedValue.Parameters,
							commandInfo);
					}
				}
			}
		}

		private void AddInformationToActionGroups(Dictionary<Guid, ICustomCommandInfo> customCommandMap, IEnumerable<ActionGroupDto> groups)
		{
			if (groups == null)
			{
				return;
			}

			foreach (ActionGroupDto group in groups)
			{
				AddInformationToActions(customCommandMap, group.Actions);
			}
		}

		/// <summary>
		/// Replaces webConfig.Operations with a new settings object. Built-in operations are
		/// carried over by reference, and the custom command items are rebuilt. Items from stored
		/// operation entries come first, then every remaining enabled command with default
		/// settings. Stored entries whose command no longer exists are dropped.
		/// </summary>
		private void AddInformationToOperations(WebInterfaceConfiguration webConfig, Dictionary<Guid, ICustomCommandInfo> customCommandMap)
		{
			CustomCommandsSettingsDto ccSettings = webConfig.Operations.CustomCommands;
			Dictionary<Guid, CustomCommandOperationDto> customCommandsRelatedToOperations =
					ccSettings.Items.ToDictionary(c => c.CustomCommandId);

			IList<CustomCommandOperationDto> ccOperations = new List<CustomCommandOperationDto>();

			// Add commands related only to operations
			OperationDtoBase[] builtInOperations = new OperationDtoBase[webConfig.Operations.Operations.Length];
			// Copy references only
			webConfig.Operations.Operations.CopyTo(builtInOperations, 0);

			// The order in which the arrays as passed to CreateOperationObjectViewCustomizationItems
			// defines the order in which corresponding items will be reported in the web interface configuration
			string[] objectTypesFromForms = webConfig.FormsAndViews.ObjectTypes
			                                         .Select(x => x.ObjectType)
			                                         .ToArray();
			string[] objectTypesFromBrowsing = webConfig.BrowsingFilter.ObjectTypes
			                                            .Select(x => x.ObjectType)
			                                            .ToArray();
			// Browsing types come first and form types after them. A type present in both lists
			// still yields one item, because the matching loop stops at the first match.
			string[] availableObjectTypes = new string[objectTypesFromForms.Length + objectTypesFromBrowsing.Length];
			// ReSharper disable PossibleNullReferenceException
			objectTypesFromBrowsing.CopyTo(availableObjectTypes, 0);
			objectTypesFromForms.CopyTo(availableObjectTypes, objectTypesFromBrowsing.Length);
			// ReSharper restore PossibleNullReferenceException

			foreach (var commandOperationInfo in customCommandsRelatedToOperations)
			{
				Guid customCommandId = commandOperationInfo.Key;
				ICustomCommandInfo commandInfo;
				if (!customCommandMap.TryGetValue(customCommandId, out commandInfo))
				{
					continue;
				}

				CustomCommandDto customCommand = commandInfo.GetDto();
				// A disabled command is still listed when its stored entry is enabled. It is
				// dropped only when both are off, and the second loop then skips it too because
				// its ID is in the stored map.
				if (customCommand.Disabled && !commandOperationInfo.Value.Enabled)
				{
					continue;
				}

				OperationObjectTypeCustomizationDto[] objectTypeViewCustomizations =
						CreateOperationObjectViewCustomizationItems(
								commandOperationInfo.Value,
								customCommand.ObjectTypes.ToList(),
								availableObjectTypes);

				List<OperationGridViewCustomizationDto> gridViewCustomizations =
						commandOperationInfo.Value.GridViewCustomizations.ToList();
				OperationObjectTypeCustomizationDto[] objectTypeViewCustomizationsE = null;
				// When none of the command's types exist in the configuration, a fallback list is
				// built from the command's own types, so that grid filtering still knows the
				// target kind. The fallback is used only for grid filtering, and the stored
				// ObjectTypeCustomizations stays empty.
				if (objectTypeViewCustomizations.Length < 1)
				{
					objectTypeViewCustomizationsE =
						CreateOperationObjectViewCustomizationItems(
							null,
							customCommand.ObjectTypes.ToList(),
							customCommand.ObjectTypes.ToArray());
				}

				// Stored grid customizations win when the entry has at least one; otherwise the
				// shared defaults are filtered.
				OperationGridViewCustomizationDto[] customizations = ModifyGridViewCustomization(
					gridViewCustomizations.Any()
						? gridViewCustomizations
						: defaultGridViewCustomizations,
					objectTypeViewCustomizations.Length != 0 ? objectTypeViewCustomizations : objectTypeViewCustomizationsE);

				CustomCommandSettingsDto settings = commandOperationInfo.Value.Settings;

				if (isValidateParameters)
				{
					// A null Settings is passed as null parameters, which the validator treats as
					// nothing to check.
					ValidateCustomCommandParameters(settings?.Parameters, commandInfo);
				}

				// The new item keeps the stored Enabled flag, and a missing Settings is replaced
				// by an empty settings object.
				ccOperations.Add(
						new CustomCommandOperationDto
						{
								CustomCommandId = commandOperationInfo.Value.CustomCommandId,
								CustomCommandInfo = customCommand,
								Enabled = commandOperationInfo.Value.Enabled,
								Settings = settings ?? new CustomCommandSettingsDto(),
								ObjectTypeCustomizations = objectTypeViewCustomizations,
								GridViewCustomizations = customizations,
								ResetSettingsToDefault = false
						});
			}

			// Add commands not related to any operation
			foreach (var commandInfo in customCommandMap)
			{
				CustomCommandDto customCommand = commandInfo.Value.GetDto();

				Guid customCommandId = customCommand.Id;
				// Commands already handled from stored entries are skipped here, whether they were
				// added or dropped above.
				if (customCommand.Disabled || customCommandsRelatedToOperations.ContainsKey(customCommandId))
				{
					continue;
				}

				OperationObjectTypeCustomizationDto[] objectTypeViewCustomizations =
						CreateOperationObjectViewCustomizationItems(
								null,
								customCommand.ObjectTypes.ToList(),
								availableObjectTypes);

				OperationObjectTypeCustomizationDto[] objectTypeViewCustomizationsE = null;

				if (objectTypeViewCustomizations.Length < 1)
				{
					objectTypeViewCustomizationsE = CreateOperationObjectViewCustomizationItems(
							null,
							customCommand.ObjectTypes.ToList(),
							customCommand.ObjectTypes.ToArray());
				}

				OperationGridViewCustomizationDto[] customizations = ModifyGridViewCustomization(
						defaultGridViewCustomizations,
						objectTypeViewCustomizations.Length != 0 ? objectTypeViewCustomizations : objectTypeViewCustomizationsE);

				// Commands without a stored entry take DefaultEnabledState and empty settings.
				ccOperations.Add(
						new CustomCommandOperationDto
						{
								CustomCommandId = customCommandId,
								CustomCommandInfo = customCommand,
								Enabled = ccSettings.DefaultEnabledState,
								Settings = new CustomCommandSettingsDto(),
								ObjectTypeCustomizations = objectTypeViewCustomizations,
								GridViewCustomizations = customizations,
								ResetSettingsToDefault = false
						});
			}

			var ccSettingsDto = new CustomCommandsSettingsDto
			{
					Items = ccOperations.ToArray(),
					DefaultEnabledState = ccSettings.DefaultEnabledState
			};

			var operationsDto = new OperationsSettingsDto
			{
					Operations = builtInOperations,
					CustomCommands = ccSettingsDto
			};

			// Swapping in a new object leaves the original operations settings object unmodified.
			webConfig.Operations = operationsDto;
		}

		/// <summary>
		/// Returns one item per allowed type found in availableObjectTypes, in the order of
		/// allowedObjectTypes, compared ignoring case. For example, allowed ["group","user"] with
		/// available ["user","computer","group"] yields group then user. It yields
		/// adm-WebUIMyAccount as a third item only if that type is also available.
		/// </summary>
		private static OperationObjectTypeCustomizationDto[] CreateOperationObjectViewCustomizationItems(
				CustomCommandOperationDto webUiOperation,
				List<string> allowedObjectTypes,
				string[] availableObjectTypes)
		{
			// Settings for "My account" should always be added
			if (allowedObjectTypes.Contains("user", StringComparer.OrdinalIgnoreCase))
			{
				// This mutates the caller's list, which is why every call here passes a fresh
				// ToList copy. The added type goes last, so its item is ordered after the others.
				allowedObjectTypes.Add("adm-WebUIMyAccount");
			}

			if (availableObjectTypes == null)
			{
				return Array.Empty<OperationObjectTypeCustomizationDto>();
			}

			// Use list to collect items because we don't know how much values will be placed into the array
			IList<OperationObjectTypeCustomizationDto> result =
				new List<OperationObjectTypeCustomizationDto>();

			// First iterate over the allowed object types so that the items are ordered the way it's needed
			for (int i = 0; i < allowedObjectTypes.Count; i++)
			{
				string allowedObjectType = allowedObjectTypes[i];

				// Then iterate over the available object type so that the new objects from applications are filtered out
				// if they are not available in the configuration
				for (int j = 0; j < availableObjectTypes.Length; j++)
				{
					string availableObjectType = availableObjectTypes[j];

					if (string.Equals(availableObjectType, allowedObjectType, StringComparison.OrdinalIgnoreCase))
					{
						if (webUiOperation == null)
						{
							// If it's a custom command, placed directly within actions, add only those permitted
							// object types that are available in configuration
							result.Add(new OperationObjectTypeCustomizationDto
							{
								ObjectType = allowedObjectType,
								DisplayMode = OperationDisplayMode.CustomizationEnabled
							});
							// With no operation entry, each matched type simply gets
							// CustomizationEnabled.
							break;
						}

						OperationObjectTypeCustomizationDto customization =
								GetObjectTypeCustomization(
										webUiOperation.ObjectTypeCustomizations,
										allowedObjectType);
						// Copy customization items
						if (customization != null)
						{
							// A new DTO is created, so the result shares no instances with the
							// stored entry.
							result.Add(new OperationObjectTypeCustomizationDto
							{
									ObjectType = customization.ObjectType,
									DisplayMode = customization.DisplayMode
							});
							break;
						}

						// First add command's object types validation enabled,
						// overriding operation's object type customization
						result.Add(new OperationObjectTypeCustomizationDto
						{
								ObjectType = allowedObjectType,
								DisplayMode = OperationDisplayMode.CustomizationEnabled
						});
						break;
					}
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Linear search returning the first case-insensitive match by ObjectType, or null if none
		/// matches.
		/// </summary>
		private static OperationObjectTypeCustomizationDto GetObjectTypeCustomization(
				IReadOnlyList<OperationObjectTypeCustomizationDto> objectTypeCustomizations,
				string objectType)
		{
			for (int j = 0; j < objectTypeCustomizations.Count; j++)
			{
				if (string.Equals(objectTypeCustomizations[j].ObjectType, objectType, StringComparison.OrdinalIgnoreCase))
				{
					return objectTypeCustomizations[j];
				}
			}

			return null;
		}

		private static OperationGridViewCustomizationDto[] ModifyGridViewCustomization(
				List<OperationGridViewCustomizationDto> gridCustomizations,
				OperationObjectTypeCustomizationDto[] objectTypeCustomizations)
		{
			// Only one of these flags is ever set. The loop stops at the first object type that
			// falls into any category, so earlier types in the array decide. For
			// ["computer","group","user"], computer matches nothing and group sets the group flag,
			// so user is never inspected.
			bool isGroupCustomCommand = false;
			bool isUserCustomCommand = false;
			bool isMailboxCustomCommand = false;

			foreach (OperationObjectTypeCustomizationDto cc in objectTypeCustomizations)
			{
				if (string.Equals(cc.ObjectType, "group", StringComparison.OrdinalIgnoreCase))
				{
					isGroupCustomCommand = true;
					break;
				}

				if (string.Equals(cc.ObjectType, "user", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(cc.ObjectType, "contact", StringComparison.OrdinalIgnoreCase))
				{
					isUserCustomCommand = true;
					break;
				}

				if (string.Equals(cc.ObjectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(cc.ObjectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(cc.ObjectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(cc.ObjectType, "adm-PublicFolderMailbox", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(cc.ObjectType, "adm-SystemMailbox", StringComparison.OrdinalIgnoreCase))
				{
					isMailboxCustomCommand = true;
					break;
				}
			}

			// Components with no object-type rule are kept. Users and Contacts need the user flag,
			// Components needs the group flag, and Mailboxes needs the user or mailbox flag. For a
			// group command, Users, Contacts and Mailboxes are therefore removed.
			var requiredCustomizations = new List<OperationGridViewCustomizationDto>();
			foreach (OperationGridViewCustomizationDto customization in gridCustomizations)
			{
				// Skip user-defined components
				if ((int) customization.GridViewComponent >= 256)
				{
					continue;
				}

				// Skip components by object type
				if (customization.GridViewComponent == GridViewComponent.Components &&
						!isGroupCustomCommand)
				{
					continue;
				}

				if ((customization.GridViewComponent == GridViewComponent.Users ||
						customization.GridViewComponent == GridViewComponent.Contacts) &&
						!isUserCustomCommand)
				{
					continue;
				}

				// Mailboxes is kept for user or mailbox commands and dropped for group commands or
				// commands of any other object type.
				if (customization.GridViewComponent == GridViewComponent.Mailboxes &&
						!(isMailboxCustomCommand || isUserCustomCommand))
				{
					continue;
				}

				requiredCustomizations.Add(customization);
			}
			return requiredCustomizations.ToArray();
		}

		/// <summary>
		/// Sets ValidationError on each overridden parameter's DefaultValue whose value is not
		/// empty. Empty values keep whatever ValidationError they already had.
		/// </summary>
		private static void ValidateCustomCommandParameters(CustomCommandParameterSettingsDto[] parameters, 
				ICustomCommandInfo customCommandInfo)
		{
			if (parameters.IsNullOrEmpty())
			{
				return;
			}

			foreach (CustomCommandParameterSettingsDto p in parameters)
			{
				ParameterValueDtoBase defaultValue = p.DefaultValue;

				// GetValue runs for every parameter, including those that are not overridden.
				object value = defaultValue.GetValue();
				// Validate only those values that are overridden by default
				if (p.OverrideDefaults)
				{
					// Empty parameter values are only allowed for those custom commands,
					// that explicitly say they accept them.
					// But in this backend we don't make such checks and allow
					// custom command to take such responsibility.

					// Allow empty value for boolean parameters
					bool valueIsEmpty;
					// Booleans never count as empty, so a false value is still validated.
					if (defaultValue.Type == ParameterType.Boolean)
					{
						valueIsEmpty = false;
					}
					else if (value == null)
					{
						valueIsEmpty = true;
					}
					else if (value is string && string.IsNullOrEmpty((string) value))
					{
						valueIsEmpty = true;
					}
					else
					{
						valueIsEmpty = false;
					}

					if (!valueIsEmpty)
					{
						// Validate the value here so that the data source doesn't have to
						// do this second time
						// ReSharper disable once PossibleNullReferenceException
						defaultValue.ValidationError = customCommandInfo.GetValueValidationError(p.Id, value);
					}
				}
			}
		}
	}
}
