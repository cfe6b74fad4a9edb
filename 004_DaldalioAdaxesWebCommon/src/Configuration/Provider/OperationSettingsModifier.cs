/*
 * Rebuilds the management operations settings of a web UI type configuration so that each
 * operation's object-type and grid view customizations match the object types the configuration
 * can actually show. ModifyConfiguration first gathers the possible object types from the browsing
 * filter and the forms/views settings. For every operation it then works out the allowed object
 * types and keeps existing per-type display modes, filling gaps with defaults. It also lays the
 * operation's grid view display modes over a default component list built once in the constructor,
 * and recomputes the enabled state of the Exchange tasks operation. The edit Exchange properties
 * operation is rebuilt with filtered recipient type settings, and the whole settings object is
 * replaced, keeping custom command operations unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;


namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
	/// <summary>
	/// A modifier for configuring the operations settings for Exchange recipient types, object types customizations and grid view customizations.
	/// </summary>
	public class OperationSettingsModifier : WebUIConfigurationModifier
	{
		#region Fields

		/// <summary>
		/// Identifier returned by Id.
		/// </summary>
		private const string id = "OperationSettingsModifier";

		/// <summary>
		/// Mailbox-like object types that get special default display modes in
		/// CreateDefaultObjectTypeCustomization; compared case-insensitively.
		/// </summary>
		private static HashSet<string> mailboxTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"adm-LinkedMailbox",
			"adm-RoomMailbox",
			"adm-EquipmentMailbox"
		};

		/// <summary>
		/// Operation types that count as Exchange operations when deciding whether the Exchange
		/// tasks operation stays enabled.
		/// </summary>
		private static HashSet<ADM_WEBUI_OPERATION_TYPE_ENUM> exchangeOperations = new HashSet<ADM_WEBUI_OPERATION_TYPE_ENUM>
		{
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_FROM_RESTRICTION_LIST,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_AS,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_ON_BEHALF,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_SEND_AS,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_SEND_ON_BEHALF,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_MAIL_ENABLE_GROUP,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_EXCHANGE_PROPERTIES,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_OWA_FEATURES,
			ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_POLICY
		};

		/// <summary>
		/// Default grid view components, one per enum value kept by the constructor, all enabled.
		/// CreateGridCustomization reads this shared list for every operation and must never modify
		/// it, because its default branch hands out this very instance.
		/// </summary>
		private List<OperationGridViewCustomization> defaultGridCustomizations;

		#endregion Fields

		#region Ctor

		/// <summary>
		/// Creates a new instance of the <see cref="OperationSettingsModifier"/> class.
		/// </summary>
		public OperationSettingsModifier()
		{
			// The list is filled once per modifier instance and reused for every
			// ModifyConfiguration call.
			defaultGridCustomizations = new List<OperationGridViewCustomization>();
			Type gridViewComponentEnumType = typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM);
			string[] gridViewComponentNames = Enum.GetNames(gridViewComponentEnumType);

			foreach (string gridViewComponentName in gridViewComponentNames)
			{
				// Each name is parsed back to its value so the numeric value can be checked.
				var gridViewComponent = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)Enum
						.Parse(gridViewComponentEnumType, gridViewComponentName);

				// The none value and any value of 256 or more are left out. Because grid merging
				// only updates components already in the list, a component excluded here can never
				// appear, even if an operation customizes it.
				if (gridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_NONE &&
					(int)gridViewComponent < 256)
				{
					defaultGridCustomizations.Add(new OperationGridViewCustomization(
						gridViewComponent,
						ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_DISPLAYENABLED));
				}
			}
		}

		#endregion Ctor

		#region Properties

		/// <summary>
		/// Returns the identifier of the modifier.
		/// </summary>
		/// <value>A string representing the identifier.</value>
		public override string Id
		{
			get { return id; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Modifies the operations settings.
		/// </summary>
		/// <param name="configuration">The web UI configuration.</param>
		/// <exception cref="ArgumentNullException"><paramref name="configuration"/> is <see langword="null"/>.</exception>
		public override void ModifyConfiguration(WebUIConfiguration configuration)
		{
			// A null configuration is rejected before any cast.
			if (null == configuration)
			{
				throw new ArgumentNullException("configuration");
			}

			// Only WebUITypeConfiguration carries the settings this modifier rewrites; any other
			// configuration is left untouched.
			var webUIConfig = configuration as WebUITypeConfiguration;
			if (webUIConfig == null)
			{
				return;
			}

			// The custom command operations are copied into an array so they can be passed
			// unchanged to the new settings object built at the end.
			var customCommandOperations = new CustomCommandOperationConfiguration[webUIConfig.ManagementOperationsSettings.CustomCommandOperations.Count];
			webUIConfig.ManagementOperationsSettings.CustomCommandOperations.CopyTo(customCommandOperations, 0);

			ReadOnlyCollection<OperationConfiguration> operations = webUIConfig.ManagementOperationsSettings.Operations;
			IList<OperationConfiguration> newOperations = new List<OperationConfiguration>();

			// The possible types and both Exchange flags depend on the whole configuration, not on
			// a single operation, so they are computed once before the loop.
			IDictionary<string, PossibleObjectType> possibleObjectTypes = GetPossibleObjectTypes(webUIConfig);
			bool hasAtLeastOneExchangeOperationEnabled = HasAtLeastOneExchangeOperationEnabled(operations);
			bool hasAtLeastOneExchangeOperation = HasAtLeastOneExchangeOperation(operations);

			foreach (OperationConfiguration operation in operations)
			{
				// The allowed types drive the object-type customizations and, for the Exchange
				// properties operation, the recipient type filter.
				IList<string> allowedObjectTypes = GetAllowedObjectTypes(operation.OperationType, possibleObjectTypes);
				OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations = CreateViewCustomization(
					operation,
					allowedObjectTypes);
				OperationGridViewCustomization[] gridViewCustomizations = CreateGridCustomization(operation);

				// Only the Exchange tasks operation can change state here; every other operation
				// keeps its own Enabled value.
				bool isOperationEnabled = ModifyEnabledStateForOperation(
					operation,
					hasAtLeastOneExchangeOperation,
					hasAtLeastOneExchangeOperationEnabled);

				// This operation is rebuilt as its own configuration type so it can carry
				// recipient type settings. CreateExchangeRecipientTypeSettings casts the operation
				// to that type, so an operation of this kind must already be one.
				if (operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_EXCHANGE_PROPERTIES)
				{
					ExchangePropertiesSettingsRecipientType[] recipientTypeSettings = CreateExchangeRecipientTypeSettings(
						operation,
						allowedObjectTypes);

					newOperations.Add(new EditExchangePropertiesOperationConfiguration(
						isOperationEnabled,
						objectTypeVisibilityCustomizations,
						gridViewCustomizations,
						operation.GroupIndex,
						operation.OrderPriority,
						recipientTypeSettings));
					// Skips the generic ReplaceCustomizations call so the operation is not added
					// twice.
					continue;
				}

				// All other operations keep their own configuration type and only swap in the new
				// customizations and enabled state.
				newOperations.Add(operation.ReplaceCustomizations(
					objectTypeVisibilityCustomizations,
					gridViewCustomizations,
					isOperationEnabled));
			}

			// The new operations keep the order of the original list.
			webUIConfig.ManagementOperationsSettings = new ManagementOperationsSettings(newOperations.ToArray(), customCommandOperations);
		}

		/// <summary>
		/// Builds a case-insensitive map from object type name to its capabilities. The browsing
		/// filter pass runs first and sets container flags, and the forms/views pass then adds the
		/// view flags. Running them the other way round would create form-only types as
		/// non-containers before the browsing filter could mark them.
		/// </summary>
		private static IDictionary<string, PossibleObjectType> GetPossibleObjectTypes(WebUITypeConfiguration webUIConfig)
		{
			IDictionary<string, PossibleObjectType> possibleObjectTypes =
				new Dictionary<string, PossibleObjectType>(StringComparer.OrdinalIgnoreCase);
			AddTypesFromBrowsingFilter(webUIConfig.BrowsingFilterOptionsSettings.ObjectTypes, possibleObjectTypes);
			AddTypesFromFormAndView(webUIConfig.ManagementFormsViewsSettings.ObjectTypes, possibleObjectTypes);
			return possibleObjectTypes;
		}

		private static void AddTypesFromBrowsingFilter(
			ReadOnlyCollection<BrowsingObjectTypeSettings> objectTypesSettings, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			PossibleObjectType objectType;
			foreach (BrowsingObjectTypeSettings objectTypeSettings in objectTypesSettings)
			{
				// A type listed more than once in the browsing filter keeps a single entry, and
				// the last listing decides IsContainer.
				if (!possibleObjectTypes.TryGetValue(objectTypeSettings.ObjectType, out objectType))
				{
					possibleObjectTypes.Add(objectTypeSettings.ObjectType,
						new PossibleObjectType(objectTypeSettings.ObjectType, objectTypeSettings.IsContainer));
					continue;
				}

				objectType.IsContainer = objectTypeSettings.IsContainer;
			}

			// domainDns is always present as a container with no views. It therefore qualifies for
			// the view members operation but is excluded by name for move, delete and join.
			if (!possibleObjectTypes.TryGetValue("domainDns", out objectType))
			{
				possibleObjectTypes.Add("domainDns",
					new PossibleObjectType("domainDns", true));
			}
		}

		private static void AddTypesFromFormAndView(
			ReadOnlyCollection<ObjectTypeConfiguration> objectTypesConfiguration, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			foreach (ObjectTypeConfiguration objectTypeConfiguration in objectTypesConfiguration)
			{
				// Form configurations without an object type name are ignored.
				if (string.IsNullOrEmpty(objectTypeConfiguration.ObjectType))
				{
					continue;
				}

				PossibleObjectType objectType;
				if (!possibleObjectTypes.TryGetValue(objectTypeConfiguration.ObjectType, out objectType))
				{
					// A type known only from forms/views is treated as a non-container.
					objectType = new PossibleObjectType(objectTypeConfiguration.ObjectType, false);
					possibleObjectTypes.Add(objectTypeConfiguration.ObjectType, objectType);
				}

				// A view counts as present when it has at least one section. If several
				// configurations share a type, the last one processed sets these flags.
				objectType.HasCreateView = objectTypeConfiguration.CreateView.Sections.Count > 0;
				objectType.HasDetailsView = objectTypeConfiguration.DetailsView.Sections.Count > 0;
				objectType.HasModifyView = objectTypeConfiguration.ModifyView.Sections.Count > 0;
				objectType.HasRenameView = objectTypeConfiguration.RenameView.Sections.Count > 0;
			}
		}

		/// <summary>
		/// Returns the object types an operation may apply to. Some operations derive the list from
		/// the capability flags of the possible types. Others name a fixed set that is then cut
		/// down to the possible types. Move, delete, join and group operations also receive
		/// adm-BusinessUnit. Operation types not handled by the switch get an empty list, and so
		/// end up with no object-type customizations.
		/// </summary>
		private static IList<string> GetAllowedObjectTypes(
			ADM_WEBUI_OPERATION_TYPE_ENUM operationType, IDictionary<string, PossibleObjectType> possibleObjectTypes)
		{
			IList<string> allowedObjectTypes = new List<string>();
			HashSet<string> fixedObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			bool addBusinessUnits = false;

			switch (operationType)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.HasCreateView)
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_MODIFY:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.HasModifyView)
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				// Every possible type except the two domain types.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_MOVETO:
					addBusinessUnits = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "domainDns") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "builtinDomain"))
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RESET_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_CHANGE_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_CONFIRM_CHANGE_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RESET_PASSWORDLATER:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ENABLE_ACCOUNT:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RENAME:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"computer",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_DISABLE_ACCOUNT:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"computer",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_UNLOCK_ACCOUNT:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"contact",
						"inetOrgPerson",
						"group",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_COMPUTER_FROM_DOMAIN:
					fixedObjectTypes.Add("computer");
					break;

				// A fixed list is only the candidate set; the intersection below removes any type
				// not in the configuration.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_COPY:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"contact",
						"inetOrgPerson",
						"adm-WebUIMyAccount"
					});
					break;

				// Requires both a container and a details view, unlike view members, which needs
				// only the container flag.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_SHOW_MEMBER_OF:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.IsContainer && objectType.HasDetailsView)
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_VIEW_MEMBERS:
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (objectType.IsContainer)
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_DELETE:
					addBusinessUnits = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "domainDns") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "builtinDomain"))
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_JOIN_COMPUTER_TO_DOMAIN:
					addBusinessUnits = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						// Like move and delete, but computers themselves are also excluded.
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "computer") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "domainDns") &&
							!StringComparer.OrdinalIgnoreCase.Equals(objectType.ObjectType, "builtinDomain"))
						{
							allowedObjectTypes.Add(objectType.ObjectType);
						}
					}
					break;

				// Every possible type is allowed, with no filtering.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_TO_GROUP:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_FROM_GROUP:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADDTO_MULTI_GROUP:
					addBusinessUnits = true;
					foreach (PossibleObjectType objectType in possibleObjectTypes.Values)
					{
						allowedObjectTypes.Add(objectType.ObjectType);
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_TO_RESTRICTION_LIST:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"contact",
						"group",
						"adm-WebUIMyAccount"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_FROM_RESTRICTION_LIST:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_AS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_ON_BEHALF:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox",
						"adm-RoomMailbox",
						"adm-EquipmentMailbox"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_SEND_AS:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact",
						"group"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_SEND_ON_BEHALF:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_MAIL_ENABLE_GROUP:
					fixedObjectTypes.Add("group");
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_EXCHANGE_PROPERTIES:
					fixedObjectTypes.UnionWith(new[]
						{
							"user",
							"inetOrgPerson",
							"adm-WebUIMyAccount",
							"contact",
							"group",
							"adm-LinkedMailbox",
							"adm-RoomMailbox",
							"adm-EquipmentMailbox"
						});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_OWA_FEATURES:
					fixedObjectTypes.UnionWith(new[]
					{
						"user",
						"adm-LinkedMailbox"
					});
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_POLICY:
					fixedObjectTypes.Add("user");
					break;
			}

			// Example: rename with possible types user, group and computer gives user and
			// computer, because the mailbox and account types are absent. The result follows the
			// enumeration of the key set built here, not the order of the fixed list.
			if (fixedObjectTypes.Count > 0)
			{
				allowedObjectTypes = new HashSet<string>(possibleObjectTypes.Keys, StringComparer.OrdinalIgnoreCase)
					.Intersect(fixedObjectTypes, StringComparer.OrdinalIgnoreCase)
					.ToList();
			}

			// adm-BusinessUnit is added even when no browsing or form settings mention it. The
			// case-insensitive check keeps it from appearing twice.
			if (addBusinessUnits && !allowedObjectTypes.Contains("adm-BusinessUnit", StringComparer.OrdinalIgnoreCase))
			{
				allowedObjectTypes.Add("adm-BusinessUnit");
			}

			return allowedObjectTypes;
		}

		/// <summary>
		/// Produces one customization per allowed type, in the allowed list's order. An existing
		/// entry for a type (first case-insensitive match) keeps its display mode, and a missing
		/// one gets a default. Entries for types that are no longer allowed are dropped.
		/// </summary>
		private static OperationObjectTypeCustomization[] CreateViewCustomization(
			OperationConfiguration webUIOperation,
			IList<string> allowedObjectTypes)
		{
			ReadOnlyCollection<OperationObjectTypeCustomization> objectTypeCustomizations = webUIOperation.ObjectTypeVisibilityCustomizations;
			IList<OperationObjectTypeCustomization> newObjectTypeCustomization = new List<OperationObjectTypeCustomization>();

			foreach (var allowedObjectType in allowedObjectTypes)
			{
				OperationObjectTypeCustomization currentEntry = objectTypeCustomizations.FirstOrDefault(
					x => StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, allowedObjectType));

				if (currentEntry != null)
				{
					// A fresh object is built from the existing entry's values rather than reusing
					// the entry itself.
					newObjectTypeCustomization.Add(new OperationObjectTypeCustomization(
						currentEntry.ObjectType,
						currentEntry.DisplayMode));
					continue;
				}

				OperationObjectTypeCustomization newEntry = CreateDefaultObjectTypeCustomization(webUIOperation, allowedObjectType);
				newObjectTypeCustomization.Add(newEntry);
			}

			return newObjectTypeCustomization.ToArray();
		}

		/// <summary>
		/// Non-mailbox types default to enabled. For mailbox types, rename and disable default to
		/// disabled. The operations listed next take the operation's own user display mode, or
		/// enabled if it has none. Unlock and the remove send-as/on-behalf operations do the same
		/// for linked mailboxes but disable room and equipment mailboxes. Example: delete with user
		/// set to disabled and no room mailbox entry gives the room mailbox disabled.
		/// </summary>
		private static OperationObjectTypeCustomization CreateDefaultObjectTypeCustomization(
			OperationConfiguration webUIOperation,
			string objectType)
		{
			bool hasUserMailboxPropertiesPage = false;
			var displayMode = ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_DISPLAYENABLED;

			if (!mailboxTypes.Contains(objectType))
			{
				return new OperationObjectTypeCustomization(objectType, displayMode);
			}

			switch (webUIOperation.OperationType)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RENAME:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_DISABLE_ACCOUNT:
					displayMode = ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_DISPLAYDISABLED;
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_DELETE:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_MODIFY:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_TO_GROUP:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_MOVETO:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_FROM_GROUP:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_JOIN_COMPUTER_TO_DOMAIN:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADDTO_MULTI_GROUP:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_EXCHANGE_PROPERTIES:
					hasUserMailboxPropertiesPage = true;
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_UNLOCK_ACCOUNT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_AS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_ON_BEHALF:
					// The break inside the if leaves the switch, so the linked mailbox keeps the
					// enabled default unless the user lookup below overrides it.
					if (objectType.Equals("adm-LinkedMailbox",
						StringComparison.OrdinalIgnoreCase))
					{
						hasUserMailboxPropertiesPage = true;
						break;
					}

					displayMode = ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_DISPLAYDISABLED;
					break;
			}

			if(hasUserMailboxPropertiesPage)
			{
				// The user mode is read from the operation's original customizations, not from the
				// list CreateViewCustomization is building.
				OperationObjectTypeCustomization userCustomization = webUIOperation.ObjectTypeVisibilityCustomizations
					.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, "user"));

				if (userCustomization != null)
				{
					displayMode = userCustomization.DisplayMode;
				}
			}

			return new OperationObjectTypeCustomization(
				objectType,
				displayMode);
		}

		/// <summary>
		/// Chooses the grid view components for an operation and then lays the operation's own
		/// display modes over them. Some operations get no grid components at all, some get the
		/// default list minus certain components, and the rest get the full default list.
		/// </summary>
		private OperationGridViewCustomization[] CreateGridCustomization(OperationConfiguration webUIOperation)
		{
			List<OperationGridViewCustomization> defaultGridViewCustomizations;

			switch (webUIOperation.OperationType)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_SHOW_MEMBER_OF:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RESET_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_VIEW_MEMBERS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_CHANGE_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_COMPUTER_FROM_DOMAIN:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_TO_RESTRICTION_LIST:
					// These operations return an empty array before the merge, so any grid
					// customizations they carry are discarded.
					return new OperationGridViewCustomization[0];

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_FROM_GROUP:
					defaultGridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_PROVIDERSDN &&
							customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_LOGINNAME &&
							customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_EMAIL &&
							customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_MOBILENUMBER)
						{
							defaultGridViewCustomizations.Add(customization);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADDTO_MULTI_GROUP:
					defaultGridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_DESCRIPTION)
						{
							defaultGridViewCustomizations.Add(customization);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_GETNEXT:
					defaultGridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_SUBMIT &&
							customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_CANCEL)
						{
							defaultGridViewCustomizations.Add(customization);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RENAME:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_DISABLE_ACCOUNT:
					defaultGridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_MOBILENUMBER)
						{
							defaultGridViewCustomizations.Add(customization);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_CONFIRM_CHANGE_PASSWORD:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_COPY:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ENABLE_ACCOUNT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_RESET_PASSWORDLATER:
					defaultGridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_MOBILENUMBER &&
							customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_USERPRINCIPALNAME)
						{
							defaultGridViewCustomizations.Add(customization);
						}
					}
					break;

				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_FROM_RESTRICTION_LIST:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_AS:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_REMOVE_SEND_ON_BEHALF:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_SEND_ON_BEHALF:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EDIT_OWA_FEATURES:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_ADD_POLICY:
					defaultGridViewCustomizations = new List<OperationGridViewCustomization>();
					foreach (OperationGridViewCustomization customization in defaultGridCustomizations)
					{
						if (customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_MOBILENUMBER &&
							customization.GridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_GVC_USERPRINCIPALNAME)
						{
							defaultGridViewCustomizations.Add(customization);
						}
					}
					break;

				default:
					// This shares the field's list; both exits below copy it, which keeps the
					// shared defaults unchanged.
					defaultGridViewCustomizations = defaultGridCustomizations;
					break;
			}

			// With no operation-specific customizations, the filtered defaults are returned as a
			// new array.
			if (webUIOperation.GridViewVisibilityCustomizations.Count == 0)
			{
				return defaultGridViewCustomizations.ToArray();
			}

			// Each default entry whose component matches an operation customization takes that
			// display mode. Components the operation lists but the defaults lack are ignored, and
			// if a component is listed twice, the later entry wins. Example: a default email entry
			// enabled plus an operation entry for email disabled gives email disabled.
			var customizedGridViews = new List<OperationGridViewCustomization>(defaultGridViewCustomizations);
			for (int c = 0; c < webUIOperation.GridViewVisibilityCustomizations.Count; c++)
			{
				for (int i = 0; i < customizedGridViews.Count; i++)
				{
					if (webUIOperation.GridViewVisibilityCustomizations[c].GridViewComponent == customizedGridViews[i].GridViewComponent)
					{
						customizedGridViews[i] = new OperationGridViewCustomization(
							customizedGridViews[i].GridViewComponent,
							webUIOperation.GridViewVisibilityCustomizations[c].DisplayMode);
					}
				}
			}

			return customizedGridViews.ToArray();
		}

		/// <summary>
		/// Only the Exchange tasks operation is adjusted. If the configuration has at least one
		/// Exchange operation, it stays enabled only when its own flag is set and at least one of
		/// those operations is enabled. If there are none, its own flag is kept. Example: it is
		/// enabled, but the only Exchange operations present are disabled, so the result is false.
		/// </summary>
		private bool ModifyEnabledStateForOperation(
			OperationConfiguration webUIOperation, bool hasAtLeastOneExchangeOperation, bool hasAtLeastOneExchangeOperationEnabled)
		{
			if (webUIOperation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOP_EXCHANGE_TASKS)
			{
				if (hasAtLeastOneExchangeOperation)
				{
					return hasAtLeastOneExchangeOperationEnabled && webUIOperation.Enabled;
				}
			}

			return webUIOperation.Enabled;
		}

		/// <summary>
		/// True as soon as any operation in the Exchange set is enabled; an empty list gives false.
		/// </summary>
		private bool HasAtLeastOneExchangeOperationEnabled(ReadOnlyCollection<OperationConfiguration> webUIOperations)
		{
			foreach (OperationConfiguration operation in webUIOperations)
			{
				if (exchangeOperations.Contains(operation.OperationType) && operation.Enabled)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when any operation in the Exchange set exists, regardless of whether it is enabled.
		/// </summary>
		private bool HasAtLeastOneExchangeOperation(ReadOnlyCollection<OperationConfiguration> webUIOperations)
		{
			foreach (OperationConfiguration operation in webUIOperations)
			{
				if(exchangeOperations.Contains(operation.OperationType))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Keeps each existing recipient type setting whose object types overlap the allowed types,
		/// preserving the original objects and their order. The cast throws if the operation is not
		/// an EditExchangePropertiesOperationConfiguration.
		/// </summary>
		private ExchangePropertiesSettingsRecipientType[] CreateExchangeRecipientTypeSettings(
			OperationConfiguration webUIOperation,
			IList<string> allowedObjectTypes)
		{
			var exchangePropertiesRecipientTypes = new List<ExchangePropertiesSettingsRecipientType>();
			var oldExchangePropertiesOperation = (EditExchangePropertiesOperationConfiguration)webUIOperation;
			foreach (var recipientType in oldExchangePropertiesOperation.RecipientTypeSettings)
			{
				HashSet<string> recipientObjectType = GetObjectTypesForRecipientTypes(recipientType.RecipientType);
				// The intersection uses the set's case-insensitive comparer. A fresh set per
				// recipient type means the narrowing never leaks between iterations.
				recipientObjectType.IntersectWith(allowedObjectTypes);

				// Example: a room recipient maps to adm-RoomMailbox, so it is dropped when the
				// configuration has no room mailbox type.
				if (recipientObjectType.Count > 0)
				{
					exchangePropertiesRecipientTypes.Add(recipientType);
				}
			}

			return exchangePropertiesRecipientTypes.ToArray();
		}

		/// <summary>
		/// Maps a recipient type to the object types that can represent it. Unlisted recipient
		/// types return an empty set, so CreateExchangeRecipientTypeSettings always drops them.
		/// </summary>
		private HashSet<string> GetObjectTypesForRecipientTypes(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
		{
			var objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			switch (recipientType)
			{
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_USER:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"adm-LinkedMailbox"
					});
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAILBOX:
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_SHARED_MAILBOX:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
					});
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_CONTACT:
					objectTypes.Add("contact");
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_DISTRIBUTION_GROUP:
					objectTypes.Add("group");
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAIL_USER:
					objectTypes.UnionWith(new[]
					{
						"user",
						"inetOrgPerson",
						"adm-WebUIMyAccount",
						"contact"
					});
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_ROOM:
					objectTypes.Add("adm-RoomMailbox");
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_EQUIPMENT:
					objectTypes.Add("adm-EquipmentMailbox");
					break;

				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_LINKED:
					objectTypes.Add("adm-LinkedMailbox");
					break;
			}

			return objectTypes;
		}

		#endregion Methods

		#region Nested classes

		/// <summary>
		/// Mutable capability record for one object type. Because it is a class, the instance
		/// returned by TryGetValue is the one stored in the dictionary, so setting its properties
		/// updates the map in place.
		/// </summary>
		private class PossibleObjectType
		{
			private string objectType;
			private bool isContainer;
			private bool hasDetailsView;
			private bool hasCreateView;
			private bool hasModifyView;
			private bool hasRenameView;

			/// <summary>
			/// View flags start false and are only set by the forms/views pass.
			/// </summary>
			public PossibleObjectType(string objectType, bool isContainer)
			{
				this.objectType = objectType;
				this.isContainer = isContainer;
				hasDetailsView = false;
				hasCreateView = false;
				hasModifyView = false;
				hasRenameView = false;
			}

			public string ObjectType
			{
				get { return objectType; }
				set { objectType = value; }
			}

			public bool IsContainer
			{
				get { return isContainer; }
				set { isContainer = value; }
			}

			public bool HasDetailsView
			{
				get { return hasDetailsView; }
				set { hasDetailsView = value; }
			}

			public bool HasCreateView
			{
				get { return hasCreateView; }
				set { hasCreateView = value; }
			}

			public bool HasModifyView
			{
				get { return hasModifyView; }
				set { hasModifyView = value; }
			}

			public bool HasRenameView
			{
				get { return hasRenameView; }
				set { hasRenameView = value; }
			}
		}

		#endregion Nested classes
	}
}
