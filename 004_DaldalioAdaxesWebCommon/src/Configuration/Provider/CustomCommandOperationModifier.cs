/*
 * Rebuilds a type configuration's custom-command operations, actions and action groups from the
 * current list of custom commands returned by the queries wrapper. ModifyConfiguration first
 * indexes the commands by ID, then AddInformationToOperations replaces the custom-command
 * operations, and the action passes attach command info to matching actions in place. Operation
 * object-type visibility comes from intersecting each command's object types with the types the
 * configuration supports. Grid-view visibility is then filtered by which of those types are
 * present. When enabled by the constructor flag, overridden parameter values are validated and any
 * error is stored on the value.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
	using Daldalio.Adaxes.Web.Common.Configuration.Actions;
	using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;
	using Daldalio.Adaxes.Web.Common.Configuration.Operations;
	using Daldalio.Adaxes.Web.Common.Directory;
	using Daldalio.Adaxes.Web.Common.Utils;

	public class CustomCommandOperationModifier : WebUIConfigurationModifier
	{
		private const string id = "CustomCommandOperationModifier";

		private readonly IAdmConfigurationQueriesWrapper configurationQueriesWrapper;

		/// <summary>
		/// Built once in the constructor with a Hide entry for every grid component except
		/// UNDEFINED and those valued 256 or more; used as the starting list for operations that
		/// have no grid customizations of their own, and never modified afterwards.
		/// </summary>
		private readonly List<OperationGridViewCustomization> defaultGridViewCustomizations = new List<OperationGridViewCustomization>();

		private readonly ILogger logger;

		/// <summary>
		/// When true, overridden parameters on both operations and actions are checked against the
		/// command's own validation.
		/// </summary>
		private readonly bool isValidateParameters;

		public CustomCommandOperationModifier(
			IAdmConfigurationQueriesWrapper configurationQueriesWrapper,
			ILogger logger,
			bool isValidateParameters)
		{
			if (configurationQueriesWrapper == null)
			{
				throw new ArgumentNullException("configurationQueriesWrapper");
			}

			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			this.configurationQueriesWrapper = configurationQueriesWrapper;
			this.logger = logger;
			this.isValidateParameters = isValidateParameters;

			var type = typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM);
			foreach (var name in Enum.GetNames(type))
			{
				var component = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)Enum.Parse(type, name);
				if (component != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_UNDEFINED
					&& (int)component < 256)
				{
					this.defaultGridViewCustomizations.Add(
						new OperationGridViewCustomization(component, ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDE));
				}
			}
		}

		public override string Id
		{
			get
			{
				return CustomCommandOperationModifier.id;
			}
		}

		public override IDirectoryChangesTracker GetChangesTracker()
		{
			// Exposes the custom-commands tracker from the queries wrapper, so this modifier is
			// tied to changes in custom commands.
			return this.configurationQueriesWrapper.GetCustomCommandsChangesTracker();
		}

		public override void ModifyConfiguration(WebUIConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			var typeConfig = configuration as WebUITypeConfiguration;
			// Configurations that are not type configurations are returned unchanged.
			if (typeConfig == null)
			{
				return;
			}

			var commandInfoWrappers = this.configurationQueriesWrapper.GetCustomCommandsInfo(false);

			var commandInfoWrappersMap = new Dictionary<Guid, AdmCustomCommandInfoWrapper>(commandInfoWrappers.Length);
			foreach (var customObjectInfoWrapper in commandInfoWrappers)
			{
				var customCommandInfo = customObjectInfoWrapper.GetCustomCommandInfo();
				// On duplicate IDs the first wrapper wins and later ones are only logged, so the
				// map holds at most one wrapper per ID.
				if (commandInfoWrappersMap.ContainsKey(customCommandInfo.Id))
				{
					this.logger.Warning("There are more than one custom command with the same ID {0} found.", customCommandInfo.Id);
				}
				else
				{
					commandInfoWrappersMap.Add(customCommandInfo.Id, customObjectInfoWrapper);
				}
			}

			// Operations are rebuilt and may gain or lose entries; actions and groups are only
			// enriched in place and are never added or removed.
			this.AddInformationToOperations(typeConfig, commandInfoWrappersMap);
			this.AddInformationToActions(commandInfoWrappersMap, typeConfig.ActionsSettings.Actions);
			this.AddInformationToActionGoups(commandInfoWrappersMap, typeConfig.ActionsSettings.Groups);
		}

		private void AddInformationToActions(
			Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandWrappersMap,
			IList<WebUIAction> actions)
		{
			foreach (var action in actions)
			{
				if (action.ActionType == ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RUN_CUSTOM_COMMAND)
				{
					AdmCustomCommandInfoWrapper infoWrapper;
					// The cast depends on every RUN_CUSTOM_COMMAND action being a
					// CustomCommandAction.
					var customCommandAction = (CustomCommandAction)action;
					// An action whose command ID is not in the map keeps whatever
					// CustomCommandInfo it had.
					if (customCommandWrappersMap.TryGetValue(customCommandAction.CustomCommandId, out infoWrapper))
					{
						customCommandAction.CustomCommandInfo = infoWrapper.GetCustomCommandInfo();
						if (this.isValidateParameters && customCommandAction.SettingsCustomization.OverrideDefaults)
						{
							this.ValidateCustomCommandParameters(
								customCommandAction.SettingsCustomization.CustomizedValue.Parameters,
								infoWrapper);
						}
					}
				}
			}
		}

		private void AddInformationToActionGoups(
			Dictionary<Guid, AdmCustomCommandInfoWrapper> currentCustomCommandOpDic,
			IList<ActionGroup> groups)
		{
			foreach (var group in groups)
			{
				this.AddInformationToActions(currentCustomCommandOpDic, group.Actions);
			}
		}

		private void AddInformationToOperations(WebUITypeConfiguration webUIConfig, Dictionary<Guid, AdmCustomCommandInfoWrapper> сustomCommandInfoWrappersMap)
		{
			// ToDictionary throws ArgumentException if two existing operations share a
			// CustomCommandId.
			var currentCustomCommandOpDic = webUIConfig.ManagementOperationsSettings.CustomCommandOperations.ToDictionary(c => c.CustomCommandId);
			IList<CustomCommandOperationConfiguration> newOperations = new List<CustomCommandOperationConfiguration>();
			// Non-custom operations are copied unchanged into the new settings object.
			var baseOperations = new OperationConfiguration[webUIConfig.ManagementOperationsSettings.Operations.Count];
			webUIConfig.ManagementOperationsSettings.Operations.CopyTo(baseOperations, 0);

			string[] availabeleObjTypes = webUIConfig.ManagementFormsViewsSettings.ObjectTypes.Select(x => x.ObjectType).ToArray();
			string[] availableBrowsingTypes = webUIConfig.BrowsingFilterOptionsSettings.ObjectTypes.Select(x => x.ObjectType).ToArray();
			// Browsing types come first, then form types; a type listed in both is harmless
			// because the matching loop stops at the first hit.
			string[] supportedObjectTypes = new string[availabeleObjTypes.Length + availableBrowsingTypes.Length];
			availableBrowsingTypes.CopyTo(supportedObjectTypes, 0);
			availabeleObjTypes.CopyTo(supportedObjectTypes, availableBrowsingTypes.Length);

			foreach (var existCustomOp in currentCustomCommandOpDic)
			{
				AdmCustomCommandInfoWrapper customCommandInfoWrapper;
				var customCommandId = existCustomOp.Key;
				// Existing operations whose command is no longer returned fail this lookup and are
				// dropped from the result.
				if (сustomCommandInfoWrappersMap.TryGetValue(customCommandId, out customCommandInfoWrapper))
				{
					var customObjectInfo = customCommandInfoWrapper.GetCustomCommandInfo();
					// An existing operation survives unless its command is disabled and the
					// operation is also disabled; for example a disabled command with an enabled
					// operation is kept.
					if (!customObjectInfo.Disabled || existCustomOp.Value.Enabled)
					{
						OperationObjectTypeCustomization[] objectTypeCustomizations =
							CreateOperationObjectViewCustomizationItems(existCustomOp.Value, customObjectInfo.ObjectTypes.ToList(), supportedObjectTypes);
						List<OperationGridViewCustomization> gridCustomizations = existCustomOp.Value.GridViewVisibilityCustomizations.ToList();

						OperationObjectTypeCustomization[] newObjectCustomization = null;
						// When none of the command's types are supported here, a Hide list over
						// the command's own types is built only to decide which grid lists to
						// keep; the operation itself still receives the empty array.
						if (objectTypeCustomizations.Length < 1)
						{
							newObjectCustomization = CreateOperationObjectViewCustomizationItems(null, customObjectInfo.ObjectTypes.ToList(), customObjectInfo.ObjectTypes.ToArray());
						}

						// The operation's own grid customizations are preferred; the defaults
						// apply only when it has none.
						OperationGridViewCustomization[] newGridViewCustomizations = this.ModifyGridViewCustomization(
							gridCustomizations.Any() ? gridCustomizations : this.defaultGridViewCustomizations,
							objectTypeCustomizations.Length != 0 ? objectTypeCustomizations : newObjectCustomization);

						var settings = existCustomOp.Value.Settings;
						if (this.isValidateParameters)
						{
							this.ValidateCustomCommandParameters(settings.Parameters, customCommandInfoWrapper);
						}

						// Enabled state and settings are carried over from the existing operation,
						// while command info is refreshed.
						newOperations.Add(
							new CustomCommandOperationConfiguration(
								existCustomOp.Value.Enabled,
								objectTypeCustomizations,
								newGridViewCustomizations,
								3,
								0,
								existCustomOp.Value.CustomCommandId,
								customObjectInfo,
								settings));
					}
				}
			}

			foreach (var newCustomObject in сustomCommandInfoWrappersMap)
			{
				CustomCommandOperationConfiguration existCustomOp;
				var customObjectInfo = newCustomObject.Value.GetCustomCommandInfo();
				Guid id = customObjectInfo.Id;
				// Adds operations for enabled commands that had no operation yet; disabled new
				// commands get none.
				if (!customObjectInfo.Disabled && !currentCustomCommandOpDic.TryGetValue(id, out existCustomOp))
				{
					OperationObjectTypeCustomization[] objectTypeCustomizations =
					CreateOperationObjectViewCustomizationItems(null, customObjectInfo.ObjectTypes.ToList(), supportedObjectTypes);
					OperationObjectTypeCustomization[] newObjectCustomization = null;

					if (objectTypeCustomizations.Length < 1)
					{
						newObjectCustomization = CreateOperationObjectViewCustomizationItems(null, customObjectInfo.ObjectTypes.ToList(), customObjectInfo.ObjectTypes.ToArray());
					}

					OperationGridViewCustomization[] newGridViewCustomizations = this.ModifyGridViewCustomization(
						this.defaultGridViewCustomizations,
						objectTypeCustomizations.Length != 0 ? objectTypeCustomizations : newObjectCustomization);

					// New operations start enabled, with null settings and every object type
					// hidden.
					newOperations.Add(
						new CustomCommandOperationConfiguration(
							true,
							objectTypeCustomizations,
							newGridViewCustomizations,
							3,
							0,
							id,
							customObjectInfo,
							null));
				}
			}

			// The whole settings object is replaced rather than edited, so callers holding the old
			// instance do not see the change.
			webUIConfig.ManagementOperationsSettings = new ManagementOperationsSettings(baseOperations, newOperations.ToArray());
		}

		private static OperationObjectTypeCustomization[] CreateOperationObjectViewCustomizationItems(
			CustomCommandOperationConfiguration webUIOperation, List<string> allowedObjectTypes, string[] availableObjectTypes)
		{
			// Mutates the passed list; both callers pass a fresh ToList copy. A command allowing
			// "user" also matches the "adm-WebUIMyAccount" type.
			if (allowedObjectTypes.Contains("user", StringComparer.OrdinalIgnoreCase))
			{
				allowedObjectTypes.Add("adm-WebUIMyAccount");
			}

			if (availableObjectTypes == null)
			{
				return new OperationObjectTypeCustomization[0];
			}

			IList<OperationObjectTypeCustomization> result = new List<OperationObjectTypeCustomization>();

			// Output follows the allowed list's order. Example: allowed ["User"], available
			// ["group", "user", "adm-WebUIMyAccount"] gives two entries, "User" and
			// "adm-WebUIMyAccount", both Hide when no operation is passed.
			for (int i = 0; i < allowedObjectTypes.Count; i++)
			{
				for (int j = 0; j < availableObjectTypes.Length; j++)
				{
					if (string.Compare(availableObjectTypes[j], allowedObjectTypes[i], StringComparison.OrdinalIgnoreCase) == 0)
					{
						if (webUIOperation == null)
						{
							result.Add(new OperationObjectTypeCustomization(allowedObjectTypes[i], ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDE));
						}
						else
						{
							// For an existing operation its saved display mode is kept, and the
							// type name is taken from the saved entry; types it never mentioned
							// default to Hide.
							OperationObjectTypeCustomization customization = GetObjectTypeCustomization(webUIOperation.ObjectTypeVisibilityCustomizations, allowedObjectTypes[i]);
							if (customization != null)
							{
								result.Add(new OperationObjectTypeCustomization(customization.ObjectType, customization.DisplayMode));
							}
							else
							{
								result.Add(new OperationObjectTypeCustomization(allowedObjectTypes[i], ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDE));
							}
						}

						// Stops at the first available match so each allowed type yields at most
						// one entry.
						break;
					}
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Case-insensitive lookup returning the first match, or null when the type has no saved
		/// customization.
		/// </summary>
		private static OperationObjectTypeCustomization GetObjectTypeCustomization(IReadOnlyList<OperationObjectTypeCustomization> objectTypeCustomizations, string objectType)
		{
			for (int i = 0; i < objectTypeCustomizations.Count; i++)
			{
				if (string.Compare(objectTypeCustomizations[i].ObjectType, objectType, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return objectTypeCustomizations[i];
				}
			}

			return null;
		}

		private OperationGridViewCustomization[] ModifyGridViewCustomization(List<OperationGridViewCustomization> gridCustomizations, OperationObjectTypeCustomization[] objectTypeCustomizations)
		{
			var isGroupExist = false;
			var isUserExist = false;
			bool isMailboxExist = false;
			// The flags record the category of the first recognized type only, because each branch
			// breaks out of the loop.
			foreach (var customization in objectTypeCustomizations)
			{
				if (string.Equals(customization.ObjectType, "group", StringComparison.OrdinalIgnoreCase))
				{
					isGroupExist = true;
					break;
				}
				else if (string.Equals(customization.ObjectType, "user", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(customization.ObjectType, "contact", StringComparison.OrdinalIgnoreCase))
				{
					isUserExist = true;
					break;
				}
				else if (string.Equals(customization.ObjectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(customization.ObjectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(customization.ObjectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(customization.ObjectType, "adm-PublicFolderMailbox", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(customization.ObjectType, "adm-SystemMailbox", StringComparison.OrdinalIgnoreCase))
				{
					isMailboxExist = true;
					break;
				}
			}

			var newCustomizationList = new List<OperationGridViewCustomization>();
			foreach (var gridCustomization in gridCustomizations)
			{
				// Components valued 256 or more are dropped even from an operation's saved list.
				if ((int)gridCustomization.GridViewComponent < 256)
				{
					// The group list is kept only when a group type was the first recognized type.
					if (gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_GROUPLIST)
					{
						if (isGroupExist)
						{
							newCustomizationList.Add(gridCustomization);
						}
					}
					else if (gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_USERLIST
						|| gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_CONTACTLIST)
					{
						// User and contact lists are kept only when user or contact was the first
						// recognized type.
						if (isUserExist)
						{
							newCustomizationList.Add(gridCustomization);
						}
					}
					else if (gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MAILBOXLIST)
					{
						// The mailbox list is kept only when a user/contact or a mailbox type was
						// seen first.
						if (isUserExist || isMailboxExist)
						{
							newCustomizationList.Add(gridCustomization);
						}
					}
					else
					{
						// Every other component below 256 is kept regardless of object types.
						newCustomizationList.Add(gridCustomization);
					}
				}
			}

			return newCustomizationList.ToArray();
		}

		private void ValidateCustomCommandParameters(CustomCommandParameterSetting[] parameters, AdmCustomCommandInfoWrapper customCommandInfoWrapper)
		{
			// Only overridden parameters are checked; others keep their existing ValidationError.
			foreach (var overridedParameter in parameters)
			{
				var defaultValue = overridedParameter.DefaultValue;

				var value = defaultValue.GetValue();
				if (overridedParameter.IsOverridden)
				{
					bool isSkip;
					if (defaultValue.Type == Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_BOOLEAN)
					{
						isSkip = false;
					}
					else if (value == null)
					{
						isSkip = true;
					}
					else if (value is string && string.IsNullOrEmpty((string)value))
					{
						isSkip = true;
					}
					else
					{
						isSkip = false;
					}

					if (!isSkip)
					{
						// The wrapper's result replaces any earlier ValidationError, including
						// with whatever it returns for a valid value.
						defaultValue.ValidationError = customCommandInfoWrapper.ValidateParameter(overridedParameter.Id, value);
					}
				}
			}
		}
	}
}
