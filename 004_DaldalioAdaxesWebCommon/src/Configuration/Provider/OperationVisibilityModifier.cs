/*
 * Rebuilds the operation list of a type-level WebUI configuration so that each operation's
 * object-type visibility, grid-view component visibility and enabled state match the object types
 * that configuration actually defines. The constructor builds one shared default grid list from
 * the grid-view component enumeration. ModifyConfiguration first collects every known object type
 * into a case-insensitive dictionary, reading the browsing filter first and the forms and views
 * second. It then passes each operation through GetAllowedObjectTypes and CreateViewCustomization,
 * CreateGridCustomization and ModifyEnabledStateForOperation. Finally it swaps in a new
 * ManagementOperationsSettings built from the rebuilt operations and the unchanged custom
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;

namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
	/// <summary>
	/// Replace configuration customizations for <see cref="OperationConfiguration"/> with a new ones
	/// based on operation type, other configuration parameters.
	/// </summary>
	public class OperationVisibilityModifier : WebUIConfigurationModifier
	{
		/// <summary>
		/// Returned by Id as this modifier's identifier.
		/// </summary>
		private const string id = "OperationVisibilityModifier";

		/// <summary>
		/// Filled once in the constructor and read by every CreateGridCustomization call, so it
		/// must never be changed afterwards; the code that follows only filters it into new lists,
		/// copies it, or converts it with ToArray.
		/// </summary>
		private List<OperationGridViewCustomization> defaultGridCustomizations;

		/// <summary>
		/// Initializes a new instance of the <see cref="OperationVisibilityModifier"/> class.
		/// </summary>
		public OperationVisibilityModifier()
		{
			this.defaultGridCustomizations = new List<OperationGridViewCustomization>();

			// Walks the enumeration by name, and each name is parsed back to its value, so every
			// declared member is considered once per name.
			Type gridViewComponents = typeof (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM);
			foreach (string name in Enum.GetNames(gridViewComponents))
			{
				ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component =
					(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM) Enum.Parse(gridViewComponents, name);

				// The NONE member and any member whose value is 256 or more are left out of the
				// default grid set, so those components never appear in defaults and can't be
				// turned on by per-operation overrides.
				if (component != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_NONE && (int) component < 256)
				{
					// Every default component starts with the CONTEXT display mode; operation
					// types and overrides later remove entries or change this mode.
					this.defaultGridCustomizations.Add(new OperationGridViewCustomization(component,
						ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_CONTEXT));
				}
			}
		}

		/// <summary>
		/// Gets the modifier ID.
		/// </summary>
		/// <value>The modifier ID.</value>
		public override string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Modifies WebUI configuration.
		/// </summary>
		/// <param name="configuration">The configuration to modify.</param>
		public override void ModifyConfiguration(WebUIConfiguration configuration)
		{
			// A null configuration is an error, but a configuration of another kind is not (see
			// below).
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			// Only type-level configurations carry the operations and object-type settings this
			// method rewrites; any other configuration is left untouched.
			WebUITypeConfiguration webUITypeConfiguration = configuration as WebUITypeConfiguration;
			if (webUITypeConfiguration == null)
			{
				return;
			}

			// Custom commands are not recalculated; they are copied into an array so they can be
			// passed unchanged to the new settings object.
			CustomCommandOperationConfiguration[] customCommmands =
				new CustomCommandOperationConfiguration[webUITypeConfiguration.ManagementOperationsSettings.CustomCommandOperations.Count];

			webUITypeConfiguration.ManagementOperationsSettings.CustomCommandOperations.CopyTo(customCommmands, 0);
			ReadOnlyCollection<OperationConfiguration> oldOperations = webUITypeConfiguration.ManagementOperationsSettings.Operations;
			IList<OperationConfiguration> newOperations = new List<OperationConfiguration>();

			// Built once per call and shared by all operations in the loop, so every operation is
			// checked against the same set of known object types.
			IDictionary<string, PossibleObjectType> possibleObjectTypes = GetPossibleObjectTypes(webUITypeConfiguration);
	
			foreach (OperationConfiguration operation in oldOperations)
			{
				// Each operation is handled on its own: allowed types come from its operation
				// type, and view entries come from its own existing customizations filtered by
				// those types.
				IList<string> allowedObjectTypes = GetAllowedObjectTypes(operation.OperationType, possibleObjectTypes);
				OperationObjectTypeCustomization[] viewCustomizations = CreateViewCustomization(operation.ObjectTypeVisibilityCustomizations, allowedObjectTypes);
				OperationGridViewCustomization[] gridViewCustomizations = this.CreateGridCustomization(operation);
				bool enabled = ModifyEnabledStateForOperation(operation);

				// ReplaceCustomizations produces the rebuilt operation, which is added in the
				// original order so the operation order is kept.
				newOperations.Add(operation.ReplaceCustomizations(viewCustomizations, gridViewCustomizations, enabled));
			}

			// The whole settings object is replaced instead of edited in place, since the
			// operations are exposed as a read-only collection.
			webUITypeConfiguration.ManagementOperationsSettings = new ManagementOperationsSettings(newOperations.ToArray(), customCommmands);
		}

		/// <summary>
		/// Gets the possible object types.
		/// </summary>
		/// <param name="webUIConfig">The WebUI configuration.</param>
		/// <returns>The possible object types</returns>
		private static IDictionary<string, PossibleObjectType> GetPossibleObjectTypes(WebUITypeConfiguration webUIConfig)
		{
			// Case-insensitive keys make "User" and "user" one entry, so later flags from either
			// source land on the same object.
			IDictionary<string, PossibleObjectType> possibleObjectTypes = new Dictionary<string, PossibleObjectType>(StringComparer.OrdinalIgnoreCase);
			// Order matters: the browsing filter sets container flags first, and forms and views
			// then add any missing types as non-containers and set their view flags without
			// changing IsContainer.
			AddTypesFromBrowsingFilter(webUIConfig.BrowsingFilterOptionsSettings.ObjectTypes, possibleObjectTypes);
			AddTypesFromFormAndView(webUIConfig.ManagementFormsViewsSettings.ObjectTypes, possibleObjectTypes);

			return possibleObjectTypes;
		}

		/// <summary>
		/// Adds the browsing filter object types into the dictionary.
		/// </summary>
		/// <param name="objectTypesSettings">The object types settings.</param>
		/// <param name="possibleObjectTypes">The dictionary for object types.</param>
		private static void AddTypesFromBrowsingFilter(ReadOnlyCollection<BrowsingObjectTypeSettings> objectTypesSettings, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			PossibleObjectType objectType;
			foreach (BrowsingObjectTypeSettings type in objectTypesSettings)
			{
				// If the browsing filter lists the same type twice, the entry is updated in place,
				// so the last listed IsContainer value wins.
				if (!possibleObjectTypes.TryGetValue(type.ObjectType, out objectType))
				{
					possibleObjectTypes.Add(type.ObjectType, new PossibleObjectType(type.ObjectType, type.IsContainer));
				}
				else
				{
					// The update reaches the stored entry because PossibleObjectType is a class
					// and TryGetValue returns a reference to it.
					objectType.IsContainer = type.IsContainer;
				}
			}

			// domainDns is always present after this step; it is added as a container only when
			// the filter doesn't list it, otherwise its configured container flag is kept.
			if (!possibleObjectTypes.TryGetValue("domainDns", out objectType))
			{
				possibleObjectTypes.Add("domainDns", new PossibleObjectType("domainDns", true));
			}
		}

		/// <summary>
		/// Adds the forms and views object types into the dictionary.
		/// </summary>
		/// <param name="objectTypesConfiguration">The admin forms and views object types.</param>
		/// <param name="possibleObjectTypes">The dictionary for object types.</param>
		private static void AddTypesFromFormAndView(ReadOnlyCollection<Base.ObjectTypeConfiguration> objectTypesConfiguration, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			PossibleObjectType objectType;
			foreach (Base.ObjectTypeConfiguration type in objectTypesConfiguration)
			{
				// Entries with a null or empty object type are skipped and add nothing to the
				// dictionary.
				if (!String.IsNullOrEmpty(type.ObjectType))
				{
					if (!possibleObjectTypes.TryGetValue(type.ObjectType, out objectType))
					{
						// Types known only from forms and views are treated as non-containers, so
						// they never qualify for Browse or Open.
						objectType = new PossibleObjectType(type.ObjectType, false);
						possibleObjectTypes.Add(type.ObjectType, objectType);
					}
					// A view counts as present only when it has at least one section; for repeated
					// types the last entry's counts win.
					objectType.HasCreateView = type.CreateView.Sections.Count > 0;
					objectType.HasDetailsView = type.DetailsView.Sections.Count > 0;
					objectType.HasModifyView = type.ModifyView.Sections.Count > 0;
					objectType.HasRenameView = type.RenameView.Sections.Count > 0;
				}
			}
		}

		/// <summary>
		/// Gets the allowed object types for operation.
		/// </summary>
		/// <param name="operationType">Type of the operation.</param>
		/// <param name="possibleObjectTypes">The possible object types.</param>
		/// <returns>The allowed object types for operation</returns>
		private static IList<string> GetAllowedObjectTypes(ADM_WEBUI_OPERATION_TYPE_ENUM operationType, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			// The result is filled in one of two ways: flag-based cases fill it directly, and
			// fixed-list cases fill requiredTypes, which is intersected with the known types
			// afterwards.
			IList<string> result = new List<string>();
			HashSet<string> requiredTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			bool bUnfilterable = false;

			switch (operationType)
			{
				// Create is allowed only for types whose create view has sections.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATE_OBJECT:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.HasCreateView)
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_UPDATE_OBJECT:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.HasModifyView)
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;

				// Change password applies to every known type except the two domain types, and it
				// also gets the business-unit type appended at the end.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CHANGE_PASSWORD:
					bUnfilterable = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "domainDns") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "builtinDomain"))
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;

				// These cases only name candidate types; a candidate appears in the result only if
				// the dictionary also knows it.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MANAGE_DEVICE:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_DEVICE_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_WIPE_MOBILE_DEVICE:
					requiredTypes.UnionWith(new[] {"user", "inetOrgPerson", "adm-WebUIMyAccount"});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_MOBILE_DEVICE_PASSWORD:
					requiredTypes.UnionWith(new[] {"user", "inetOrgPerson"});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ENABLE_OBJECT:
					requiredTypes.UnionWith(new[] {"user", "inetOrgPerson", "computer", "adm-WebUIMyAccount"});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_PASSWORD:
					requiredTypes.UnionWith(new[] {"user", "inetOrgPerson", "computer"});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCHANGE_TASKS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_SET_LITIGATION_HOLD:
					requiredTypes.UnionWith(new[] {"user", "contact", "inetOrgPerson", "group", "adm-WebUIMyAccount"});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_GET_ATTESTATION:
					requiredTypes.Add("computer");
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ACTIVATE_ROLLOVER_NOW:
					requiredTypes.UnionWith(new[] {"user", "contact", "inetOrgPerson", "adm-WebUIMyAccount"});
					break;

				// Open needs both a container flag from the browsing filter and a non-empty
				// details view.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_OPEN_OBJECT:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.IsContainer && objectType.HasDetailsView)
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_BROWSE_OBJECT:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.IsContainer)
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DELETE_OBJECT:
					bUnfilterable = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "domainDns") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "builtinDomain"))
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;
				// Move excludes computers as well as the two domain types.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE_OBJECT:
					bUnfilterable = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "computer") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "domainDns") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "builtinDomain"))
						{
							result.Add(objectType.ObjectType);
						}
					}
					break;

				// The group-member operations accept every known type, plus the business-unit
				// type.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADD_GROUP_MEMBERS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE_GROUP_MEMBERS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_REMOVE_GROUP_MEMBERS:
					bUnfilterable = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						result.Add(objectType.ObjectType);
					}
					break;
				// Operation types with no case here, such as search objects, fall through with an
				// empty result, so their rebuilt view customizations are empty too.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MY_ACCOUNT_DETAILS:
					requiredTypes.UnionWith(new[] {"user", "contact", "group", "adm-WebUIMyAccount"});
					break;
			}

			// Example: for reset password with known types {User, computer, domainDns}, the result
			// is User and computer, spelled as the dictionary keys are, because Intersect yields
			// elements of the first set.
			if (requiredTypes.Count > 0)
			{
				HashSet<string> possibleObjectNames = new HashSet<string>(possibleObjectTypes.Keys, StringComparer.OrdinalIgnoreCase);
				result = possibleObjectNames.Intersect(requiredTypes, StringComparer.OrdinalIgnoreCase).ToList();
			}

			// The business-unit type is appended whether or not the dictionary knows it, and only
			// for the four flagged operation families.
			if (bUnfilterable)
			{
				result.Add("adm-BusinessUnit");
			}

			return result;
		}

		/// <summary>
		/// Creates the view customization.
		/// </summary>
		/// <param name="objectTypeCustomizations">The object type visibility customizations.</param>
		/// <param name="allowedObjectTypes">The allowed object types.</param>
		/// <returns>The view customization</returns>
		private static OperationObjectTypeCustomization[] CreateViewCustomization(ReadOnlyCollection<OperationObjectTypeCustomization> objectTypeCustomizations, IList<string> allowedObjectTypes)
		{
			// Produces exactly one entry per allowed type, in allowed-type order; existing
			// customizations for types that are no longer allowed are dropped.
			IList<OperationObjectTypeCustomization> result = new List<OperationObjectTypeCustomization>();
			foreach (string allowedObjectType in allowedObjectTypes)
			{
				// Matching is case-insensitive and takes the first match, so later duplicates for
				// the same type are ignored.
				OperationObjectTypeCustomization customization =
					objectTypeCustomizations.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, allowedObjectType));
				
				if (customization != null)
				{
					// A new instance is created that keeps the existing display mode and the
					// existing customization's spelling of the type name.
					result.Add(new OperationObjectTypeCustomization(customization.ObjectType, customization.DisplayMode));
				}
				else
				{
					// Allowed types with no existing customization get the CONTEXT display mode.
					result.Add(new OperationObjectTypeCustomization(allowedObjectType,
						ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_CONTEXT));
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Creates the grid customization.
		/// </summary>
		/// <param name="webUIOperation">The WebUI operation.</param>
		/// <returns>The grid customization for operation</returns>
		private OperationGridViewCustomization[] CreateGridCustomization(OperationConfiguration webUIOperation)
		{
			List<OperationGridViewCustomization> gridViewCustomizations;
			// The operation type picks the base component list; the operation's own grid
			// customizations are then applied on top of it, except for the early-return types.
			switch (webUIOperation.OperationType)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_OPEN_OBJECT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MANAGE_DEVICE:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_BROWSE_OBJECT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_UPDATE_OBJECT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_DEVICE_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_GET_ATTESTATION:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MY_ACCOUNT_DETAILS:
					// These operation types always get an empty grid list, and any grid overrides
					// stored on the operation are discarded.
					return new OperationGridViewCustomization[0];

				// Add-members drops the icon, name, open and search-objects components from the
				// defaults.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADD_GROUP_MEMBERS:
					gridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in this.defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_COLUMN_ICON
							&& customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_COLUMN_NAME
							&& customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MENU_OPEN
							&& customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MENU_SEARCHOBJECTS)
						{
							gridViewCustomizations.Add(customization);
						}
					}
					break;

				// Move-members drops only the change-owner component.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE_GROUP_MEMBERS:
					gridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in this.defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MENU_CHANGEOWNER)
						{
							gridViewCustomizations.Add(customization);
						}
					}
					break;

				// Search drops the is-group and is-enabled columns.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_SEARCH_OBJECTS:
					gridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in this.defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_COLUMN_ISGROUP
							&& customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_COLUMN_ISENABLED)
						{
							gridViewCustomizations.Add(customization);
						}
					}
					break;

				// These operation types drop only the search-objects menu entry.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ENABLE_OBJECT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_WIPE_MOBILE_DEVICE:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ACTIVATE_ROLLOVER_NOW:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_MOBILE_DEVICE_PASSWORD:
					gridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in this.defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MENU_SEARCHOBJECTS)
						{
							gridViewCustomizations.Add(customization);
						}
					}
					break;

				default:
					// The shared default list is used directly; this is fine only because both
					// exits below copy it instead of changing it.
					gridViewCustomizations = this.defaultGridCustomizations;
					break;
			}

			// With no per-operation overrides, the base list is returned as a fresh array.
			if (webUIOperation.GridViewVisibilityCustomizations.Count == 0)
			{
				return gridViewCustomizations.ToArray();
			}

			// override default customizations by operation's one
			List<OperationGridViewCustomization> operationCustomizations =
				new List<OperationGridViewCustomization>(gridViewCustomizations);

			// Each override replaces the display mode of the matching base component; overrides
			// for components missing from the base list are ignored, and when two overrides name
			// the same component the later one wins. Example: a base entry for the icon column
			// with CONTEXT, plus an override giving the icon column another mode, yields the icon
			// column with that mode.
			for (int i = 0; i < webUIOperation.GridViewVisibilityCustomizations.Count; i++)
			{
				for (int j = 0; j < operationCustomizations.Count; j++)
				{
					if (webUIOperation.GridViewVisibilityCustomizations[i].GridViewComponent == operationCustomizations[j].GridViewComponent)
					{
						// A new instance replaces the list item, so the shared default objects
						// keep their original modes.
						operationCustomizations[j] = new OperationGridViewCustomization(operationCustomizations[j].GridViewComponent,
							webUIOperation.GridViewVisibilityCustomizations[i].DisplayMode); 
					}
				}
			}

			return operationCustomizations.ToArray();
		}

		/// <summary>
		/// Returns the operation's Enabled flag, except for Exchange tasks, which also count as
		/// disabled when all eight of their sub-task flags are off. The Exchange branch casts
		/// without a check, so an Exchange-tasks operation must be an
		/// ExchangeTasksOperationConfiguration or the cast throws.
		/// </summary>
		private bool ModifyEnabledStateForOperation(OperationConfiguration webUIOperation)
		{
			bool enabled = false;
			switch (webUIOperation.OperationType)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCHANGE_TASKS:
					ExchangeTasksOperationConfiguration exchangeTasksOp = (ExchangeTasksOperationConfiguration) webUIOperation;
					enabled = exchangeTasksOp.Enabled;
					// Example: Enabled is true but none of the eight sub-tasks is enabled, so the
					// result is false; if any one sub-task is enabled, the result stays true.
					if (!exchangeTasksOp.CreateMailboxEnabled && !exchangeTasksOp.MoveMailboxEnabled
						&& !exchangeTasksOp.DeleteMailboxEnabled && !exchangeTasksOp.DeleteEMailAddressEnabled
						&& !exchangeTasksOp.EstablishEMailAddressEnabled && !exchangeTasksOp.RemoveExchangeAttributesEnabled
						&& !exchangeTasksOp.EstablishEMailAddressOnGroupEnabled && !exchangeTasksOp.EditExchangePropertiesEnabled)
					{
						enabled = false;
					}
					break;

				default:
					enabled = webUIOperation.Enabled;
					break;
			}

			return enabled;
		}

		/// <summary>
		/// Contains information about possible object type.
		/// </summary>
		private class PossibleObjectType
		{
			/// <summary>
			/// Mutable record for one object type that the two AddTypes methods fill step by step
			/// while it sits in the dictionary; it is read only inside this modifier.
			/// </summary>
			private string objectType;
			private bool isContainer;

			private bool hasDetailsView;
			private bool hasCreateView;
			private bool hasModifyView;
			private bool hasRenameView;

			/// <summary>
			/// Initializes a new instance of the <see cref="PossibleObjectType"/> class.
			/// </summary>
			/// <param name="objectType">Type of the object.</param>
			/// <param name="isContainer">If set to <c>true</c> then this instance is container.</param>
			public PossibleObjectType(string objectType, bool isContainer)
			{
				this.objectType = objectType;
				this.isContainer = isContainer;

				// All view flags start false; only AddTypesFromFormAndView sets them, so types
				// seen only in the browsing filter have no views.
				this.hasDetailsView = false;
				this.hasCreateView = false;
				this.hasModifyView = false;
				this.hasRenameView = false;
			}

			/// <summary>
			/// Gets or sets the type of the object.
			/// </summary>
			/// <value>The type of the object.</value>
			public string ObjectType
			{
				get { return this.objectType; }
				set { this.objectType = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether this instance is container.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is container; otherwise, <c>false</c>.
			/// </value>
			public bool IsContainer
			{
				get { return this.isContainer; }
				set { this.isContainer = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether this instance has details view.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance has details view; otherwise, <c>false</c>.
			/// </value>
			public bool HasDetailsView
			{
				get { return this.hasDetailsView; }
				set { this.hasDetailsView = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether this instance has create view.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance has create view; otherwise, <c>false</c>.
			/// </value>
			public bool HasCreateView
			{
				get { return this.hasCreateView; }
				set { this.hasCreateView = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether this instance has modify view.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance has modify view; otherwise, <c>false</c>.
			/// </value>
			public bool HasModifyView
			{
				get { return this.hasModifyView; }
				set { this.hasModifyView = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether this instance has rename view.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance has rename view; otherwise, <c>false</c>.
			/// </value>
			public bool HasRenameView
			{
				get { return this.hasRenameView; }
				set { this.hasRenameView = value; }
			}
		}
	}
}
