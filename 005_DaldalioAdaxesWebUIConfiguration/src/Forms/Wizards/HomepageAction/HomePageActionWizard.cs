/*
 * Implements a Windows Forms wizard that creates a new home page action or edits an existing one,
 * keeping each page's choices in the wizard's own fields and properties. On Load, add mode resets
 * these fields to defaults for the chosen action type, while edit mode reads them from the
 * supplied ActionSettings object; AddWizardPages then hosts the pages that action type needs. Page
 * order comes from the static map table, with hard-coded fallbacks in GetNextPageType and
 * GetPreviousPageType, and default texts come from the static initializers table. On Closing, the
 * fields are written back by the Save* methods, either into a new object from CreateActionSettings
 * (add mode, on OK) or into the edited one. Load* and Save* methods come in pairs: a restriction
 * flag is stored as a non-empty string, and on load the flag is switched on exactly when that
 * string is non-empty.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.O365;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CreateMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CustomCommand;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.GroupMembership;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.MoveMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.ResetPassword;
using Daldalio.Adaxes.Web.UI.Configuration.Properties;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.CreateMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.MoveMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using O365 = Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.O365;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	/// <summary>
	/// Home page action wizard class. Contains all action wizard pages and actions logic.
	/// </summary>
	internal class HomePageActionWizard : WizardBase, IHomePageActionWizard
	{
		#region Fields
		/// <summary>
		/// The settings object being edited, or in add mode the one created by CreateActionSettings
		/// on OK; Save* methods write into it and the Load* methods read from it.
		/// </summary>
		private WebInterfaceHomeActionSettings actionSettings;
		private WebInterfaceConfigurationSettings configurationSettings;
		/// <summary>
		/// Name, description and confirmation texts: filled by the initializers table in add mode
		/// or by LoadActionNameSettings in edit mode, and written out by SaveActionNameSettings.
		/// </summary>
		private string actionName;
		private string actionDescription;
		private string actionConfirmation;
		private bool openInNewWindow;
		private bool allowMultipleSelection;
		private bool allowSelectingUnderSpecificObjectsOnly;
		/// <summary>
		/// Live list returned by AllowedObjectTypes; it is cleared and refilled in place, never
		/// replaced, so a caller holding the reference sees every reset.
		/// </summary>
		private List<string> allowedObjectsTypes;
		private List<string> defaultObjectTypes;
		/// <summary>
		/// The property has no setter, so only SetDefaultActionTargetSelectionObjectTypesSettings
		/// changes this flag; it is true for Move, Copy, ViewObjects and Delete.
		/// </summary>
		private bool allowOtherObjectTypes;
		private bool allowSelectingObjectsMatchingFilterOnly;
		/// <summary>
		/// Kept even while its flag is off; the object filter is written out only when
		/// allowSelectingObjectsMatchingFilterOnly is true.
		/// </summary>
		private string targetObjectSelectionFilter;
		private bool alwaysModifySpecifiedGroup;
		private bool allowGroupMultipleSelection;
		private bool allowSelectingGroupsUnderSpecificObjectOnly;
		private string targetGroupBaseContainerDn;
		private bool allowSelectingGroupsOfSpecificTypesOnly;
		/// <summary>
		/// Group type and scope restrictions apply only while
		/// allowSelectingGroupsOfSpecificTypesOnly is on; None in both is stored as "no
		/// restriction".
		/// </summary>
		private SearchGroupTypes allowedGroupTypes;
		private SearchGroupScopes allowedGroupScopes;
		private bool allowSelectingGroupsMatchingFilterOnly;
		private string targetGroupSelectionFilter;
		/// <summary>
		/// Field name/value pairs for Create, Modify and Copy actions; loading and saving clear and
		/// refill this dictionary and the stored one rather than swapping references.
		/// </summary>
		private Dictionary<string, string> predefinedFields;
		private bool allowSelectingOnlySubtree;
		/// <summary>
		/// The container fields below feed SaveActionTargetContainerSettings, where they interact;
		/// for example alwaysUseDefaultContainer blanks the root DN and drops the OU-only and
		/// filter restrictions once a default container is forced.
		/// </summary>
		private string rootContainerDn;
		private bool disallowSelectingRootContainer;
		private bool selectDefaultTargetContainer;
		private string targetContainerDn;
		private bool allowSelectingOUsOnly;
		private bool selectContainerMatchingFilterOnly;
		private string targetContainerSelectionFilter;
		private bool alwaysUseDefaultContainer;
		private string defaultText;
		private bool forceUseDefaultText;
		/// <summary>
		/// Custom commands read from the service in the constructor; name texts, allowed object
		/// types and window titles for CustomCommand actions are looked up in this list by
		/// CustomCommandId.
		/// </summary>
		private List<CustomCommandInfo> customCommands;
		/// <summary>
		/// Created in InitializeComponent; Caption and the static name initializers read it, so it
		/// has to exist before any of them run.
		/// </summary>
		private ComponentResourceManager resources;
		/// <summary>
		/// Whether a default form or details view exists for the current action and object type;
		/// set by SetDefault*Settings and LoadActionCustom*Settings.
		/// </summary>
		private bool defaultFormAvailable;
		private bool defaultDetailsViewAvailable;
		/// <summary>
		/// The page instances below are created once in CreatePages and reused; AddWizardPages
		/// decides which of them the wizard hosts.
		/// </summary>
		private SelectActionPage selectActionPage;
		private ActionNamePage actionNamePage;
		private TargetObjectSelectionPage targetObjectSelectionPage;
		private TargetContainerSelectionPage targetContainerSelectionPage;
		private FormCustomizationPage formCustomizationPage;
		private TargetGroupSelectionPage targetGroupSelectionPage;
		private SmsSettingsPage smsSettingsPage;
		private CopyActionObjectSelectionPage copyActionObjectSelectionPage;
		private ViewObjectsActionNamePage viewObjectsActionNamePage;
		private EditExchangePropertiesObjectSelectionPage editExchangePropertiesObjectSelectionPage;
		private EditExchangePropertiesCustomizationPage editExchangePropertiesCustomizationPage;
		private ObjectSelectionPage objectSelectionPage;
		private TargetObjectSelectionSingleTypePage singleObjectSelectionPage;
		private TargetObjectMSPage multiSingleObjectSelectionPage;
		private TargetObjectMultiTypePage multiTypesObjectSelectionPage;
		private ViewObjectsViewCustomizationPage viewObjectsViewCustomizationPage;
		private MoveMailbox.ParametersPage moveMboxParametersPage;
		private MoveMboxObjectSelectionPage moveMboxObjectSelectionPage;
		private CreateMailbox.TargetObjectPage createMboxTargetObjectPage;
		private CreateMailbox.ParametersPage createMboxParametersPage;
		private ResetPassword.ParametersPage resetPasswordParametersPage;
		private GroupMembership.ParametersPage groupMembershipParametersPage;
		private CustomCommand.TargetObjectPage customCommandTargetObjectPage;
		private GroupMembership.TargetObjectPage groupMembershipTargetObjectPage;
		private EditO365Properties.TargetObjectPage editOffice365PropertiesTargetObjectPage;
		private EditO365Properties.ParametersPage editOffice365PropertiesParametersPage;
		private string targetObjectSpecificDN;
		private IContainer components;
		/// <summary>
		/// Case-insensitive ordinal comparer used for object type names, operation names and custom
		/// command ids, so "User" and "user" match.
		/// </summary>
		private readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Static, so one table is shared by every wizard instance and each constructor rebuilds
		/// it. The outer key is the action type; the inner dictionary maps a page type to the page
		/// type that follows it.
		/// </summary>
		private static Dictionary<HomePageActionType, Dictionary<Type, Type>> map = new Dictionary<HomePageActionType, Dictionary<Type, Type>>();
		/// <summary>
		/// Static table of per-action-type methods that set default name, description and
		/// confirmation texts; refilled by each constructor.
		/// </summary>
		private static Dictionary<HomePageActionType, Action<HomePageActionWizard>> initializers = new Dictionary<HomePageActionType, Action<HomePageActionWizard>>();
		#endregion

		#region Construction
		/// <summary>
		/// Gets the service for the configuration type, fetches custom commands once, builds pages
		/// and the static tables, then creates the default form, details view and parameter objects
		/// for that configuration type.
		/// </summary>
		public HomePageActionWizard(WebInterfaceConfigurationSettings configurationSettings)
			: base(new Size(605, 518), true)
		{
			// Must run first: it creates the resource manager that Caption and the default name
			// initializers read.
			InitializeComponent();

			this.configurationSettings = configurationSettings;
			string configType = configurationSettings.ConfigurationType;
			var configMan = WebInterfaceConfigurationManager.Instance;
			// The lambda passed to GetService ignores its argument; a missing schema is reported
			// later by the Load handler instead.
			AdmService = configMan.GetService(configType, e => { });
			allowedObjectsTypes = new List<string>();
			defaultObjectTypes = new List<string>();
			ActionType = HomePageActionType.CreateNew;
			predefinedFields = new Dictionary<string, string>();
			// The fetched commands are copied into a list once per wizard; later lookups only
			// search this list.
			customCommands = new List<CustomCommandInfo>(CustomCommandInfo.FetchCustomCommands(AdmService));
			// Starting values; ResetActionSettings or the Load* methods overwrite them before any
			// page is shown.
			TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;
			TargetContainerAutoStartSearch = true;
			TargetGroupAutoStartSearch = true;
			TargetObjectAutoStartSearch = true;

			CreatePages();
			// Both calls refill static tables, so a second wizard replaces the tables the first
			// one uses; InitWizardInitializers clears before refilling so Dictionary.Add does not
			// throw on keys added by an earlier wizard.
			InitWizardMap();
			InitWizardInitializers();

			//Get default Form and Details View settings.
			CustomFormSettings = new WebInterfaceObjectFormViewSettings(configType);
			CustomDetailsViewSettings = new WebInterfaceObjectDetailsViewSettings(configType);
			
			// The parameter objects are created once here; ResetActionSettings and the Load*
			// methods change them in place with ResetToDefault and CopyTo rather than replacing
			// them.
			MoveMailboxParameters = Settings.HomePage.MoveMailbox.HPAParametersSettings.CreateDefault(configType);
			CreateMailboxParameters = Settings.HomePage.CreateMailbox.HPAParametersSettings.CreateDefault(configType);
			ResetPasswordParameters = Settings.HomePage.ResetPassword.HPAParametersSettings.CreateDefault(configType);
			GroupMembershipParameters = WebInterfaceManageGroupMembershipHomeActionParametersSettings.CreateDefault(configType);
			EditO365Parameters = WebInterfaceO365PropertiesSettings.CreateDefault(configType);
			ActionObjectType = "user";	// Most of the main actions would require some object to be selected. 
		}
		#endregion

		#region WizardBase Methods
		/// <summary>
		/// Returns caption for homepage action wizard.
		/// </summary>
		public override string Caption
		{
			get
			{
				// Chooses the "addCaption" or "editCaption" resource by wizard mode; also used as
				// the title of the service warning box and as a window title in some cases.
				return Mode == WizardMode.Add ? resources.GetString("addCaption") : resources.GetString("editCaption");
			}
		}

		/// <summary>
		/// Looks up the page that follows current in the sequence for sequenceId; returns null when
		/// the action type has no sequence or current is not a key in it, such as the last page of
		/// a sequence, leaving the caller to fall back.
		/// </summary>
		private static Type GetNext(HomePageActionType sequenceId, Type current)
		{
			if (!map.ContainsKey(sequenceId))
				return null;
			Dictionary<Type, Type> sequence = map[sequenceId];
			if (!sequence.ContainsKey(current))
				return null;
			return sequence[current];
		}

		/// <summary>
		/// Reverse lookup: finds the entry whose value is current and returns its key. For
		/// ResetPassword, TargetObjectMSPage yields ActionNamePage and ActionNamePage yields
		/// SelectActionPage; null is returned when no entry points to current, such as for the
		/// first page.
		/// </summary>
		private static Type GetPrev(HomePageActionType sequenceId, Type current)
		{
			if (!map.ContainsKey(sequenceId))
				return null;
			Dictionary<Type, Type> sequence = map[sequenceId];
			if (!sequence.ContainsValue(current))
				return null;
			// In each sequence a page type appears at most once as a value, so First returns the
			// single predecessor.
			return sequence.First(p => p.Value == current).Key;
		}

		/// <summary>
		/// Returns Type of next Page to be loaded after current page closes.
		/// </summary>
		/// <returns>Type of next Page to be hosted.</returns>
		public override Type GetNextPageType()
		{
			// CreateNew has no entry in map, so its ActionNamePage to TargetContainerSelectionPage
			// step is handled here before the table lookup.
			if (ActionType == HomePageActionType.CreateNew && CurrentPage is ActionNamePage)
				return typeof(TargetContainerSelectionPage);
			// The table takes precedence; the checks below only apply when no sequence entry
			// exists for the current page.
			Type next = GetNext(ActionType, CurrentPage.GetType());
			if (next != null)
				return next;
			// Fallback for the generic TargetObjectSelectionPage, which no sequence lists: Modify
			// goes to the form page, group actions to the group page, SendSms to the SMS page, and
			// any other type to WizardBase.
			if (CurrentPage is TargetObjectSelectionPage)
			{
				switch (ActionType)
				{
					case HomePageActionType.Modify:
						return typeof(FormCustomizationPage);
					case HomePageActionType.AddToGroup:
					case HomePageActionType.RemoveFromGroup:
						return typeof(TargetGroupSelectionPage);
					case HomePageActionType.SendSms:
						return typeof(SmsSettingsPage);
				}				
			}
			// Leaves the choice to WizardBase, for example on the last page of a sequence.
			return base.GetNextPageType();
		}


		/// <summary>
		/// Returns Type of Previous Page to be loaded after current page closes.
		/// </summary>
		/// <returns>Type of previous Page to be hosted.</returns>
		public override Type GetPreviousPageType()
		{
			// Mirror of the CreateNew shortcut in GetNextPageType, needed because CreateNew has no
			// sequence in map.
			if (ActionType == HomePageActionType.CreateNew && CurrentPage is TargetContainerSelectionPage)
				return typeof(ActionNamePage);
			// For Copy, FormCustomizationPage resolves here to TargetContainerSelectionPage from
			// the table, so the FormCustomizationPage check below is not reached for Copy.
			Type prev = GetPrev(ActionType, CurrentPage.GetType());
			if (prev != null)
				return prev;
			if ((ActionType == HomePageActionType.AddToGroup || ActionType == HomePageActionType.RemoveFromGroup)
				&& CurrentPage is TargetGroupSelectionPage)
			{
				return typeof(TargetObjectSelectionPage);
			}
			// For CreateNew, which has no sequence, the form page steps back to the container
			// page; Copy and Modify resolve this page from their tables before reaching here.
			if (CurrentPage is FormCustomizationPage)
			{
				if (ActionType == HomePageActionType.CreateNew)
					return typeof(TargetContainerSelectionPage);
				else
					return typeof(TargetObjectSelectionPage);
			}
			if (CurrentPage is SmsSettingsPage)
			{
				return typeof(TargetObjectSelectionPage);
			}
			return base.GetPreviousPageType();
		}

		#endregion
		#region IHomePageActionWizard Members
		/// <summary>
		/// Gets or sets home page action settings.
		/// </summary>
		public WebInterfaceHomeActionSettings ActionSettings
		{
			get
			{
				return actionSettings;
			}
			set
			{
				actionSettings = value;
			}
		}

		/// <summary>
		/// Returns Configuration type for the current WI Manager instance.
		/// </summary>
		public string ConfigurationType
		{
			get
			{
				// Read through to the settings object given to the constructor; every settings
				// object this wizard creates uses this configuration type.
				return configurationSettings.ConfigurationType;
			}
		}

		/// <summary>
		/// Returns Adaxes Service for select configuration type.
		/// </summary>
		public Interop.Adsi.PersistentObjects.IAdmService AdmService
		{
			get;
			// Assigned once in the constructor; the Load handler initialises the O365 license
			// cache and checks the schema through it.
			private set;
		}

		/// <summary>
		/// Gets or sets definition action type which is actually a unique key 
		/// used to identify any action defined in the Web Interface.
		/// </summary>
		public HomePageActionType ActionType { get; set; }

		/// <summary>
		/// Gets or sets type of object the action is performed on.
		/// </summary>
		public string ActionObjectType { get; set; }

		/// <summary>
		/// Gets or sets action name to be displayed on the home page.
		/// </summary>
		public string ActionName
		{
			get
			{
				return actionName;
			}
			set
			{
				actionName = value;
			}
		}

		/// <summary>
		/// Gets or sets action description to be displayed on the home page.
		/// </summary>
		public string ActionDescription
		{
			get
			{
				return actionDescription;
			}
			set
			{
				actionDescription = value;
			}
		}

		/// <summary>
		/// Gets or sets confirmation message which will be displayed in the action confirmation dialog.
		/// </summary>
		public string ActionConfirmation
		{
			get
			{
				return actionConfirmation;
			}
			set
			{
				actionConfirmation = value;
			}
		}

		/// <summary>
		/// Gets or sets URL the external link action points to.
		/// Is used only for external link action.
		/// </summary>
		public string LinkToURL
		{
			// Used only by LinkToURL actions; saved as ExternalUrl.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets value which indicates whether the link the external link action points to
		/// should be opened in the new window or not.
		/// Is used only for external link action.
		/// </summary>
		public bool OpenInNewWindow
		{
			get
			{
				return openInNewWindow;
			}
			set
			{
				openInNewWindow = value;
			}
		}

		/// <summary>
		/// Returns collection of custom commands defined on the service side.
		/// </summary>
		public IList<CustomCommandInfo> CustomCommands
		{
			get
			{
				// Returns the list fetched in the constructor; it is not refreshed while the
				// wizard is open.
				return customCommands;
			}
		}

		/// <summary>
		/// Gets/sets custom command action result performer id.
		/// </summary>
		public Guid CustomCommandId { get; set; }

		/// <summary>
		/// Gets or sets type of target object selection the action requires user to perform.
		/// </summary>
		public TargetObjectSelectionType TargetSelectionType { get; set; }

		/// <summary>
		/// Gets or sets a value which indicates whether multiple selection is allowed.
		/// </summary>
		public bool AllowMultipleSelection
		{
			get
			{
				return allowMultipleSelection;
			}
			set
			{
				allowMultipleSelection = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether all selected objects have to be located
		/// under a specific container.
		/// </summary>
		public bool AllowSelectingUnderSpecificObjectOnly
		{
			get
			{
				return allowSelectingUnderSpecificObjectsOnly;
			}
			set
			{
				allowSelectingUnderSpecificObjectsOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets distinguished name of the object the action should be performed on.
		/// Valid and used only when TargetSelectionType equals SpecificObject.
		/// </summary>
		public string TargetObjectSpecificDN
		{
			// Blanked by SetDefaultActionTargetSelectionObjectTypesSettings and saved only when
			// TargetSelectionType is SelectSpecificObject.
			get
			{
				return targetObjectSpecificDN;
			}
			set
			{
				targetObjectSpecificDN = value;
			}
		}

		/// <summary>
		/// Gets or sets a distinguished name of the container under which selected objects should be located.
		/// Valid and used only when AllowSelectingUnderSpecificObjectOnly is true.
		/// </summary>
		public string TargetObjectBaseContainerDn
		{
			// Blanked on reset and saved only while AllowSelectingUnderSpecificObjectOnly is on;
			// loading turns that flag on exactly when a non-empty DN was stored.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a Ldap filter which should be applied to selected objects.
		/// Valid and used only if AllowSelectingObjectsMatchingFilterOnly is true.
		/// </summary>
		public string TargetObjectSelectionFilter
		{
			get
			{
				return targetObjectSelectionFilter;
			}
			set
			{
				targetObjectSelectionFilter = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether the action should be performed on objects
		/// of any type or objects should be selected from the allowed list only.
		/// </summary>
		public bool AllowSelectingObjectsOfSpecificTypesOnly
		{
			// Not reset for most action types: Move sets it true by default, and loading sets it
			// from whether any allowed types were stored.
			get;
			set;
		}

		/// <summary>
		/// Gets a collection of allowed object types.
		/// </summary>
		public List<string> AllowedObjectTypes
		{
			get
			{
				// Returns the field itself, not a copy, so callers change the wizard's list
				// directly.
				return allowedObjectsTypes;
			}
		}

		/// <summary>
		/// Gets a collection of default object types.
		/// </summary>
		public IList<string> DefaultObjectTypes
		{
			get
			{
				// Returns the wizard's live list of default object types, refilled per action type
				// on reset.
				return defaultObjectTypes;
			}
		}

		/// <summary>
		/// Gets a value which indicates whether object types except the allowed list are allowed to be selected.
		/// </summary>
		public bool AllowOtherObjectTypes
		{
			get
			{
				return allowOtherObjectTypes;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether the add or remove member action can be performed
		/// on one specific group.
		/// </summary>
		public bool AlwaysModifySpecifiedGroup
		{
			get
			{
				return alwaysModifySpecifiedGroup;
			}
			set
			{
				alwaysModifySpecifiedGroup = value;
			}
		}

		/// <summary>
		/// Gets or sets specific group distinguished name.
		/// Valid only if AlwaysModifySpecifiedGroup is true.
		/// </summary>
		public string ForcedSelectedGroupDn
		{
			// Used by two action kinds: AddToGroup and RemoveFromGroup save it through
			// SaveActionGroupSelectionSettings, ManageGroupMembership through its own
			// SaveActionSettings overload.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value which indicates whether multiple selection is allowed.
		/// </summary>
		public bool AllowGroupMultipleSelection
		{
			get
			{
				return allowGroupMultipleSelection;
			}
			set
			{
				allowGroupMultipleSelection = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether all selected objects have to be located
		/// under a specific container.
		/// </summary>
		public bool AllowSelectingGroupsUnderSpecificObjectOnly
		{
			get
			{
				return allowSelectingGroupsUnderSpecificObjectOnly;
			}
			set
			{
				allowSelectingGroupsUnderSpecificObjectOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a distinguished name of the container under which selected groups should be located.
		/// Valid and used only if AllowSelectingGroupsUnderSpecificObjectOnly is true.
		/// </summary>
		public string TargetGroupBaseContainerDn
		{
			get
			{
				return targetGroupBaseContainerDn;
			}
			set
			{
				targetGroupBaseContainerDn = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether all selected groups should have the defined
		/// group type and/or scopes.
		/// </summary>
		public bool AllowSelectingGroupsOfSpecificTypesOnly
		{
			get
			{
				return allowSelectingGroupsOfSpecificTypesOnly;
			}
			set
			{
				allowSelectingGroupsOfSpecificTypesOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets custom types of groups to be selected.
		/// Is valid if AllowSelectingGroupsOfSpecificTypesOnly is true.
		/// </summary>
		public SearchGroupTypes AllowedGroupTypes
		{
			get
			{
				return allowedGroupTypes;
			}
			set
			{
				allowedGroupTypes = value;
			}
		}

		/// <summary>
		/// Gets or sets custom scopes of groups to be selected.
		/// Is valid if AllowSelectingGroupsOfSpecificTypesOnly is true.
		/// </summary>
		public SearchGroupScopes AllowedGroupScopes
		{
			get
			{
				return allowedGroupScopes;
			}
			set
			{
				allowedGroupScopes = value;
			}
		}

		/// <summary>
		/// Gets or sets value which indicates whether selected groups should match a specific Ldap filter.
		/// </summary>
		public bool AllowSelectingGroupsMatchingFilterOnly
		{
			get
			{
				return allowSelectingGroupsMatchingFilterOnly;
			}
			set
			{
				allowSelectingGroupsMatchingFilterOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets Ldap filter to be applied to selected groups.
		/// Is valid if AllowSelectingGroupsMatchingFilterOnly is true.
		/// </summary>
		public string TargetGroupSelectionFilter
		{
			get
			{
				return targetGroupSelectionFilter;
			}
			set
			{
				targetGroupSelectionFilter = value;
			}
		}

		/// <summary>
		/// Gets a value which indicates whether selected objects should match a specific Ldap filter.
		/// </summary>
		public bool AllowSelectingObjectsMatchingFilterOnly
		{
			get
			{
				return allowSelectingObjectsMatchingFilterOnly;
			}
			set
			{
				allowSelectingObjectsMatchingFilterOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates if OUs are to be selected only.
		/// </summary>
		public bool AllowSelectingOUsOnly
		{
			get
			{
				return allowSelectingOUsOnly;
			}
			set
			{
				allowSelectingOUsOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether custom Create or Modify form should be used.
		/// </summary>
		public bool UseCustomForm { get; set; }

		/// <summary>
		/// Gets custom form view settings.
		/// </summary>
		public WebInterfaceObjectFormViewSettings CustomFormSettings { get; set; }

		/// <summary>
		/// Gets or sets a value which indicates whether custom view details should be used.
		/// </summary>
		public bool UseCustomDetailsView { get; set; }

		/// <summary>
		/// Gets custom view details.
		/// </summary>
		public WebInterfaceObjectDetailsViewSettings CustomDetailsViewSettings { get; set; }

		/// <summary>
		/// Returns predefined attributes and corresponding values to be used on Create New/Copy Object actions.
		/// </summary>
		public IDictionary<string, string> PredefinedFields
		{
			get
			{
				return predefinedFields;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether the object the action should be performed on
		/// should be located under a specific container or under a subtree
		/// </summary>
		public bool AllowSelectingOnlyUnderSubtree
		{
			get
			{
				return allowSelectingOnlySubtree;
			}
			set
			{
				allowSelectingOnlySubtree = value;
			}
		}

		/// <summary>
		/// Gets or sets base container dn under which subtree objects should be selected.
		/// Valid and used only if AllowSelectingOnlyUnderSubtree is true.
		/// </summary>
		public string RootContainerDn
		{
			get
			{
				return rootContainerDn;
			}
			set
			{
				rootContainerDn = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether root container can be selected
		/// if selection is restricted to subtree only.
		/// </summary>
		public bool DisallowSelectingRootContainer
		{
			get
			{
				return disallowSelectingRootContainer;
			}
			set
			{
				disallowSelectingRootContainer = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether default target container selection should be defined.
		/// </summary>
		public bool SelectDefaultTargetContainer
		{
			get
			{
				return selectDefaultTargetContainer;
			}
			set
			{
				selectDefaultTargetContainer = value;
			}
		}

		/// <summary>
		/// Gets or sets default container dn which should be used.
		/// Valid if SelectDefaultTargetContainer is true.
		/// </summary>
		public string TargetContainerDn
		{
			get
			{
				return targetContainerDn;
			}
			set
			{
				targetContainerDn = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether default container should be used for selection.
		/// </summary>
		public bool AlwaysUseDefaultContainer
		{
			get
			{
				return alwaysUseDefaultContainer;
			}
			set
			{
				alwaysUseDefaultContainer = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether the container to create an object in
		/// should match a specific LDAP filter.
		/// </summary>
		public bool SelectContainerMatchingFilterOnly
		{
			get
			{
				return selectContainerMatchingFilterOnly;
			}
			set
			{
				selectContainerMatchingFilterOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets the container LDAP filter.
		/// Valid if SelectContainerMatchingFilterOnly is true.
		/// </summary>
		public string TargetContainerSelectionFilter
		{
			get
			{
				return targetContainerSelectionFilter;
			}
			set
			{
				targetContainerSelectionFilter = value;
			}
		}

		/// <summary>
		/// Gets or sets default text for the Send SMS action.
		/// </summary>
		public string SmsDefaultText
		{
			get
			{
				return defaultText;
			}
			set
			{
				defaultText = value;
			}
		}

		/// <summary>
		/// Gets or sets a value which indicates whether the default message text is mandatory
		/// or can be changed.
		/// </summary>
		public bool SmsForceUseDefaultText
		{
			get
			{
				return forceUseDefaultText;
			}
			set
			{
				forceUseDefaultText = value;
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets value which indicates whether search dialog used to select
		/// parent container target should perform search automatically.
		/// </summary>
		public bool TargetContainerAutoStartSearch { get; set; }

		/// <summary>
		/// Gets or sets value which indicates whether search dialog used to select
		/// groups should perform search automatically.
		/// </summary>
		public bool TargetGroupAutoStartSearch { get; set; }

		/// <summary>
		/// Gets or sets value which indicates whether search dialog used to select
		/// objects should perform search automatically.
		/// </summary>
		public bool TargetObjectAutoStartSearch { get; set; }

		#region Action Settings
		/// <summary>
		/// Brings every field to the defaults for the current ActionType and ActionObjectType; the
		/// Load handler calls it in add mode. Both values must already be set, because the name
		/// initializers, the type lists and the default form lookup read them.
		/// </summary>
		public void ResetActionSettings()
		{
			// Texts come first; the CreateNew, Modify, Copy and ViewObjects initializers format
			// the object type's display name into a resource template.
			SetDefaultActionNameDescriptionConfirmation();
			// Clears DNs, filters and type lists and fills the defaults for the action type before
			// the selection mode is chosen below.
			SetDefaultActionTargetSelectionObjectTypesSettings();
			if (ActionType == HomePageActionType.ChangePassowrd)
			{
				TargetSelectionType = TargetObjectSelectionType.SelectSelf;	// In case of Change Password action target object is always current user, so don't ask for it.
			}
			else
				TargetSelectionType = TargetObjectSelectionType.AllowUserSelectObject;
			// Written to the field directly; for example Modify starts with multiple selection off
			// and ResetPassword with it on.
			allowMultipleSelection = CanPerformOnMultipleObjects();
			SetDefaultFormSettings();
			SetDefaultDetailsViewSettings();
			// Replaces ExchangePropControlData with a new object built for the recipient type
			// currently set.
			ExchangePropControlData = ControlDataBuilder.For(ExchangePropRecipentType);

			// Each parameter object first returns to its built-in defaults; TryParametersReset
			// then acts only when the object's UseDefault flag is set, copying the configured
			// operation defaults over it. EditO365 and group membership parameters get
			// ResetToDefault only.
			MoveMailboxParameters.ResetToDefault();
			TryParametersReset(MoveMailboxParameters);
			EditO365Parameters.ResetToDefault();
			CreateMailboxParameters.ResetToDefault();
			TryParametersReset(CreateMailboxParameters);
			ResetPasswordParameters.ResetToDefault();
			TryParametersReset(ResetPasswordParameters);
			GroupMembershipParameters.ResetToDefault();
		}
		#endregion

		/// <summary>
		/// Checks whether managed object can be performed on current user.
		/// </summary>
		public bool CanPerformOnCurrentUser()
		{
			// For object-based actions the chosen object type decides: only "user" or
			// "inetOrgPerson", compared case-insensitively, qualify.
			if (HomePageActionType.Modify == ActionType)
				return cmp.Equals(ActionObjectType, "user") || cmp.Equals(ActionObjectType, "inetOrgPerson");
			if (HomePageActionType.Copy == ActionType)
				return cmp.Equals(ActionObjectType, "user") || cmp.Equals(ActionObjectType, "inetOrgPerson");
			if (HomePageActionType.ViewObjects == ActionType)
				return cmp.Equals(ActionObjectType, "user") || cmp.Equals(ActionObjectType, "inetOrgPerson");
			// For Exchange properties the recipient type decides; mail-enabled contacts and groups
			// give false.
			if (HomePageActionType.ModifyExchangeProperties == ActionType)
				return ExchangePropRecipentType.In(RecipientType.MailboxEnabledUser, RecipientType.MailEnabledUser, RecipientType.MailEnabledUserAndContact);
			if (HomePageActionType.CustomCommand == ActionType)
			{
				// Matches on IdAsGuid; when the command is not in the fetched list the action is
				// treated as not applicable to the current user.
				var ci = customCommands.FirstOrDefault(c => c.IdAsGuid == CustomCommandId);
				if (ci == null)
					return false;
				// True when the command's object types include either user class.
				return ci.ObjectTypes.Overlaps(new[] { "user", "inetOrgPerson" });
			}
			// Any other action type counts as applicable unless listed here; for example
			// ResetPassword gives true and Delete gives false.
			return !ActionType.In(
				HomePageActionType.EnableAccount,
				HomePageActionType.DisableAccount,
				HomePageActionType.UnlockAccount,
				HomePageActionType.ManageGroupMembership,
				HomePageActionType.Delete);
		}

		/// <summary>
		/// Checks whether managed object can be performed on multiple objects.
		/// </summary>
		/// <returns></returns>
		public bool CanPerformOnMultipleObjects()
		{
			// The four listed actions work on one object; every other type, None included, returns
			// true. ResetActionSettings stores the result as the initial multiple-selection value.
			return !ActionType.In(
				HomePageActionType.ModifyExchangeProperties,
				HomePageActionType.Modify,
				HomePageActionType.ManageGroupMembership,
				HomePageActionType.Copy);
		}

		/// <summary>
		/// Checks whether selection of object types is applicable for managed object.
		/// </summary>
		/// <returns></returns>
		public bool CanSelectObjectTypes()
		{
			// Decides whether the allowed object type list is saved and whether it is reloaded
			// from stored settings; for other types the list filled on reset stays in memory but
			// is not saved.
			return ActionType.In(
				HomePageActionType.EnableAccount, HomePageActionType.DisableAccount,
				HomePageActionType.Delete, HomePageActionType.Move, HomePageActionType.Copy,
				HomePageActionType.AddToGroup, HomePageActionType.RemoveFromGroup);
		}

		/// <summary>
		/// Reflects the last SetDefaultFormSettings or LoadActionCustomFormViewSettings call.
		/// </summary>
		public bool IsDefaultFormAvailable()
		{
			return this.defaultFormAvailable;
		}
		public bool IsDefaultDetailsViewAvailable()
		{
			return this.defaultDetailsViewAvailable;
		}
		/// <summary>
		/// Selects the Exchange name texts, the control data layout, the window title suffix and
		/// whether a ModifyExchangeProperties action applies to the current user.
		/// </summary>
		public RecipientType ExchangePropRecipentType { get; set; }
		public ControlData ExchangePropControlData { get; set; }
		public Settings.HomePage.MoveMailbox.HPAParametersSettings MoveMailboxParameters { get; set; }
		public WebInterfaceO365PropertiesSettings EditO365Parameters { get; set; }
		public Settings.HomePage.CreateMailbox.HPAParametersSettings CreateMailboxParameters { get; set; }
		public Settings.HomePage.ResetPassword.HPAParametersSettings ResetPasswordParameters { get; set; }
		internal WebInterfaceManageGroupMembershipHomeActionParametersSettings GroupMembershipParameters { get; set; }

		#region Methods


		/// <summary>
		/// Loads default Web Interface Settings related to Forms based on Target Type.
		/// if not found returns null.
		/// </summary>
		/// <returns>Loaded Settings or null.</returns>
		private WebInterfaceObjectFormViewSettings LoadDefaultForm()
		{
			// Starts as null so an action type or object type with no matching form entry returns
			// null.
			WebInterfaceObjectFormViewSettings view = null;
			IList<WebInterfaceObjectTypeSettings> types = configurationSettings.ObjectTypesSettings.Items;
			switch (ActionType)
			{
				case(HomePageActionType.CreateNew):
					// The loop does not stop at a match, so if several type entries match by name
					// the last one with at least one section wins; an entry without sections
					// counts as no default.
					foreach (var t in types)
					{
						if (cmp.Equals(t.Name, ActionObjectType) && t.ObjectCreator.FormView.Sections.Count > 0)
							view = t.ObjectCreator.FormView;
					}
					return view;
				case(HomePageActionType.Modify):
					foreach (var t in types)
					{
						if (cmp.Equals(t.Name, ActionObjectType) && t.ObjectEditor.FormView.Sections.Count > 0)
							view = t.ObjectEditor.FormView;
					}
					return view;
				// Copy reads the creation form, the same one CreateNew uses.
				case(HomePageActionType.Copy):
					foreach (var t in types)
					{
						if (cmp.Equals(t.Name, ActionObjectType) && t.ObjectCreator.FormView.Sections.Count > 0)
							view = t.ObjectCreator.FormView;
					}
					return view;
			}
			// Every other action type has no default form.
			return null;
		}

		/// <summary>
		/// Loads default Web Interface Settings related to Details View based on Target Type.
		/// if not found returns null.
		/// </summary>
		/// <returns>Loaded Settings or null.</returns>
		private WebInterfaceObjectDetailsViewSettings LoadDefaultDetailsView()
		{
			IList<WebInterfaceObjectTypeSettings> types = configurationSettings.ObjectTypesSettings.Items;
			// Only ViewObjects has a default details view; unlike LoadDefaultForm this returns the
			// first matching type with sections.
			if (ActionType == HomePageActionType.ViewObjects)
			{
				foreach (var t in types)
				{
					if (cmp.Equals(t.Name, ActionObjectType) && t.ObjectViewer.DetailsView.Sections.Count > 0)
						return t.ObjectViewer.DetailsView;
				}
			}
			else
				return null;
			return null;
		}

		/// <summary>
		/// Sets default form settings as settings to modify and sets different settings related to task behaviour showing or hiding custom form option.
		/// </summary>
		private void SetDefaultFormSettings()
		{
			// The default is looked up for the current ActionType and ActionObjectType.
			WebInterfaceObjectFormViewSettings settings = LoadDefaultForm();
			if (settings != null)
			{
				// The default is copied into the existing CustomFormSettings object rather than
				// assigned, so the object created in the constructor stays the one edited; the
				// source configuration object is kept as DefaultConfigurationObject.
				settings.CopyTo(CustomFormSettings);
				CustomFormSettings.DefaultConfigurationObject = settings.ConfigurationObject;
				defaultFormAvailable = true;
				UseCustomForm = false;
			}
			else
			{
				// No default form: the wizard copy is emptied and the custom form is switched on,
				// since there is no default to fall back to.
				CustomFormSettings.Sections.Clear();
				CustomFormSettings.DisplaySectionNavigationLinks = false;
				CustomFormSettings.DefaultConfigurationObject = null;
				defaultFormAvailable = false;
				UseCustomForm = true;
			}
		}
		/// <summary>
		/// Sets default details view settings as settings to modify and sets different settings related to task behaviour showing or hiding custom details view option.
		/// </summary>
		private void SetDefaultDetailsViewSettings()
		{
			// Same pattern as SetDefaultFormSettings, for the ViewObjects details view.
			WebInterfaceObjectDetailsViewSettings settings = LoadDefaultDetailsView();
			if (settings != null)
			{
				settings.CopyTo(CustomDetailsViewSettings);
				CustomDetailsViewSettings.DefaultConfigurationObject = settings.ConfigurationObject;
				defaultDetailsViewAvailable = true;
				UseCustomDetailsView = false;
			}
			else
			{
				// No default details view: the wizard copy is emptied and the custom details view
				// is switched on.
				CustomDetailsViewSettings.Sections.Clear();
				CustomDetailsViewSettings.DisplaySectionNavigationLinks = false;
				CustomDetailsViewSettings.DefaultConfigurationObject = null;
				defaultDetailsViewAvailable = false;
				UseCustomDetailsView = true;
			}
		}

		#region Action Wizard Pages
		private void CreatePages()
		{
			// Every page is constructed with this wizard instance and exists for the wizard's
			// lifetime, even when AddWizardPages hosts only a few of them.
			selectActionPage = new SelectActionPage(this);
			actionNamePage = new ActionNamePage(this);
			targetObjectSelectionPage = new TargetObjectSelectionPage(this);
			targetContainerSelectionPage = new TargetContainerSelectionPage(this);
			formCustomizationPage = new FormCustomizationPage(this);
			targetGroupSelectionPage = new TargetGroupSelectionPage(this);
			smsSettingsPage = new SmsSettingsPage(this);
			viewObjectsActionNamePage = new ViewObjectsActionNamePage(this);
			editExchangePropertiesObjectSelectionPage = new EditExchangePropertiesObjectSelectionPage(this);
			editExchangePropertiesCustomizationPage = new EditExchangePropertiesCustomizationPage(this);
            objectSelectionPage = new ObjectSelectionPage(this);
			copyActionObjectSelectionPage = new CopyActionObjectSelectionPage(this);
			viewObjectsViewCustomizationPage = new ViewObjectsViewCustomizationPage(this);

			moveMboxParametersPage = new MoveMailbox.ParametersPage(this);
			createMboxParametersPage = new CreateMailbox.ParametersPage(this);
			createMboxTargetObjectPage = new CreateMailbox.TargetObjectPage(this);
			resetPasswordParametersPage = new ResetPassword.ParametersPage(this);
			singleObjectSelectionPage = new TargetObjectSelectionSingleTypePage(this);
			multiSingleObjectSelectionPage = new TargetObjectMSPage(this);
			multiTypesObjectSelectionPage = new TargetObjectMultiTypePage(this);
			moveMboxObjectSelectionPage = new MoveMboxObjectSelectionPage(this);
			groupMembershipParametersPage = new GroupMembership.ParametersPage(this);
			customCommandTargetObjectPage = new CustomCommand.TargetObjectPage(this);
			groupMembershipTargetObjectPage = new GroupMembership.TargetObjectPage(this);
			editOffice365PropertiesTargetObjectPage = new EditO365Properties.TargetObjectPage(this);
			editOffice365PropertiesParametersPage = new EditO365Properties.ParametersPage(this);
		}
		#endregion

		#region Action names and description initializing

		// Init action name, action description and action confirmation based on action type here.
		private static void InitWizardInitializers()
		{
			// Cleared first because initializers is static and Dictionary.Add throws on a key that
			// an earlier wizard already added.
			HomePageActionWizard.initializers.Clear();
			InitInitializersPart1();
			InitInitializersPart2();
		}

		/// <summary>
		/// Most entries here read fixed resource strings; RemoveFromGroup and Delete also set a
		/// confirmation text, while the rest leave it empty.
		/// </summary>
		private static void InitInitializersPart2()
		{
			initializers.Add(HomePageActionType.UnlockAccount, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("unlockAccountActionName");
				a.actionDescription = a.resources.GetString("unlockAccountActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.Move, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("moveActionName");
				a.actionDescription = a.resources.GetString("moveActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.AddToGroup, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("addToGroupActionName");
				a.actionDescription = a.resources.GetString("addToGroupActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.RemoveFromGroup, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("removeFromGroupActionName");
				a.actionDescription = a.resources.GetString("removeFromGroupActionDescription");
				a.actionConfirmation = a.resources.GetString("removeFromGroupActionConfirmation");
			});

			initializers.Add(HomePageActionType.ManageGroupMembership, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("manageGroupMembershipActionName");
				a.actionDescription = a.resources.GetString("manageGroupMembershipActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.Delete, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("deleteActionName");
				a.actionDescription = a.resources.GetString("deleteActionDescription");
				a.actionConfirmation = a.resources.GetString("deleteActionConfirmation");
			});
			
			initializers.Add(HomePageActionType.CreateMailbox, delegate (HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("createMailboxActionName");
				a.actionDescription = a.resources.GetString("createMailboxActionDescription");
				a.actionConfirmation = string.Empty;

			});
			
			// Exchange, O365 and custom command texts come from named methods, because the
			// Exchange and custom command ones depend on the recipient type or on the chosen
			// command.
			initializers.Add(HomePageActionType.ModifyExchangeProperties, SetEditExchangePropertiesActionNameDescriptionAndConfirmation);


			initializers.Add(HomePageActionType.MoveMailbox, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("moveMailboxActionName");
				a.actionDescription = a.resources.GetString("moveMailboxActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.EditO365Properties, SetEditO365PropertiesActionNameDescriptionAndConfirmation);

			initializers.Add(HomePageActionType.SendSms, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("sendSmsActionName");
				a.actionDescription = a.resources.GetString("sendSmsActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.CustomCommand, SetCustomCommandActionNameDescriptionAndConfirmation);

			// External links start with empty name, description and confirmation texts.
			initializers.Add(HomePageActionType.LinkToURL, delegate(HomePageActionWizard a)
			{
				a.actionName = string.Empty;
				a.actionDescription = string.Empty;
				a.actionConfirmation = string.Empty;
			});
		}

		private static void InitInitializersPart1()
		{
			// Object-based actions format the object type's display name into a template resource;
			// the schema may be missing, in which case GetSchemaOrDefault supplies its default.
			initializers.Add(HomePageActionType.CreateNew, w =>
			{
				string name = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(w.ActionObjectType, w.AdmService.GetSchemaOrDefault());
				// The ?? guard keeps string.Format from getting a null format, which would throw;
				// Fail returns the key itself, so a missing template yields the key text as the
				// name.
				w.actionName = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("createObjectActionNameTemplate") ?? Fail("createObjectActionNameTemplate"), name);
				w.actionDescription = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("createObjectActionDescriptionTemplate") ?? Fail("createObjectActionDescriptionTemplate"), name);
				w.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.Modify, w => 
			{
				string name = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(w.ActionObjectType, w.AdmService.GetSchemaOrDefault());
				w.actionName = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("modifyObjectActionNameTemplate") ?? Fail("modifyObjectActionNameTemplate"), name);
				w.actionDescription = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("modifyObjectActionDescriptionTemplate") ?? Fail("modifyObjectActionDescriptionTemplate"), name);
				w.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.Copy, w => 
			{
				string name = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(w.ActionObjectType, w.AdmService.GetSchemaOrDefault());
				// Copy and ViewObjects fall back to an empty template instead, giving an empty
				// name.
				w.actionName = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("copyObjectActionNameTemplate") ?? "", name);
				w.actionDescription = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("copyObjectActionDescriptionTemplate") ?? "", name);
				w.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.ViewObjects, w =>
			{
				string name = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(w.ActionObjectType, w.AdmService.GetSchemaOrDefault());
				w.actionName = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("viewObjectsActionName") ?? "", name);
				w.actionDescription = string.Format(CultureInfo.CurrentCulture, w.resources.GetString("viewObjectsActionDescription") ?? "", name);
				w.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.ResetPassword, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("resetPasswordActionName");
				a.actionDescription = a.resources.GetString("resetPasswordActionDescription");
				a.actionConfirmation = string.Empty;
			});

			// Besides DisableAccount, which sets a confirmation text, the fixed-text entries in
			// this part leave the confirmation empty.
			initializers.Add(HomePageActionType.ChangePassowrd, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("changePassowrdActionName");
				a.actionDescription = a.resources.GetString("changePassowrdActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.EnableAccount, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("enableAccountActionName");
				a.actionDescription = a.resources.GetString("enableAccountActionDescription");
				a.actionConfirmation = string.Empty;
			});

			initializers.Add(HomePageActionType.DisableAccount, delegate(HomePageActionWizard a)
			{
				a.actionName = a.resources.GetString("disableAccountActionName");
				a.actionDescription = a.resources.GetString("disableAccountActionDescription");
				a.actionConfirmation = a.resources.GetString("disableAccountConfirmation");
			});
		}

		#endregion

		private static void InitWizardMap()
		{
			// Each inner dictionary lists page-to-next-page steps for one action type; GetNext
			// reads its keys and GetPrev its values, so a page type may appear only once as a
			// value per sequence. CreateNew, ChangePassowrd and LinkToURL have no sequence and
			// rely on the explicit checks in GetNextPageType and GetPreviousPageType or on
			// WizardBase.
			map = new Dictionary<HomePageActionType, Dictionary<Type, Type>> {
										  { HomePageActionType.CustomCommand, new Dictionary<Type, Type> {
									  		{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(CustomCommand.TargetObjectPage) },
									  } },
										  { HomePageActionType.EditO365Properties, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(EditO365Properties.TargetObjectPage) },
											{ typeof(EditO365Properties.TargetObjectPage), typeof(EditO365Properties.ParametersPage) },
										  } },
										  { HomePageActionType.ResetPassword, new Dictionary<Type, Type> {
									  		{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMSPage) },
											{ typeof(TargetObjectMSPage), typeof(ResetPassword.ParametersPage) },
									  } },
								              { HomePageActionType.EnableAccount, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
										  } },
								              { HomePageActionType.DisableAccount, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
								          } },
								              { HomePageActionType.UnlockAccount, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMSPage) },
								          } },
								              { HomePageActionType.Move, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
											{ typeof(TargetObjectMultiTypePage), typeof(TargetContainerSelectionPage) },
								          } },
								              { HomePageActionType.AddToGroup, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
											{ typeof(TargetObjectMultiTypePage), typeof(TargetGroupSelectionPage) },
								          } },
								              { HomePageActionType.RemoveFromGroup, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
											{ typeof(TargetObjectMultiTypePage), typeof(TargetGroupSelectionPage) },
								          } },
								              { HomePageActionType.Modify, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectSelectionSingleTypePage) },
											{ typeof(TargetObjectSelectionSingleTypePage), typeof(FormCustomizationPage) },
								          } },
								              { HomePageActionType.CreateMailbox, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(CreateMailbox.TargetObjectPage) },
											{ typeof(CreateMailbox.TargetObjectPage), typeof(CreateMailbox.ParametersPage) },
								          } }, 
								              { HomePageActionType.MoveMailbox, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(MoveMboxObjectSelectionPage) },
											{ typeof(MoveMboxObjectSelectionPage), typeof(MoveMailbox.ParametersPage) },
								          } },
								              { HomePageActionType.SendSms, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
											{ typeof(TargetObjectMultiTypePage), typeof(SmsSettingsPage) },
								          } }, 
											{ HomePageActionType.ModifyExchangeProperties, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(EditExchangePropertiesObjectSelectionPage) },
											{ typeof(EditExchangePropertiesObjectSelectionPage), typeof(EditExchangePropertiesCustomizationPage) },
								          } }, 
											{ HomePageActionType.ViewObjects, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ViewObjectsActionNamePage) },
											{ typeof(ViewObjectsActionNamePage), typeof(ObjectSelectionPage) },
											{ typeof(ObjectSelectionPage), typeof(ViewObjectsViewCustomizationPage) },
								          } }, 
											{ HomePageActionType.Copy, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(CopyActionObjectSelectionPage) },
											{ typeof(CopyActionObjectSelectionPage), typeof(TargetContainerSelectionPage) },
											{ typeof(TargetContainerSelectionPage), typeof(FormCustomizationPage) },
								          } }, 
											{ HomePageActionType.ManageGroupMembership, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(GroupMembership.TargetObjectPage) },
											{ typeof(GroupMembership.TargetObjectPage), typeof(GroupMembership.ParametersPage) },
								          } },
											{ HomePageActionType.Delete, new Dictionary<Type, Type> {
											{ typeof(SelectActionPage), typeof(ActionNamePage) },
											{ typeof(ActionNamePage), typeof(TargetObjectMultiTypePage) },
								          } }
			      };
		}

		/// <summary>
		/// Must run after settings are reset or loaded, because the set of hosted pages depends on
		/// ActionType.
		/// </summary>
		private void AddWizardPages()
		{
			// In add mode the default branch, which covers the constructor's CreateNew and every
			// unlisted type, hosts every page including SelectActionPage; ViewObjects, Copy,
			// ModifyExchangeProperties and ManageGroupMembership get only their own pages and no
			// action selection page.
			if (Mode == WizardMode.Add)
			{
				switch (ActionType)
				{
					case HomePageActionType.ViewObjects:
						AddWizardPage(viewObjectsActionNamePage);
						AddWizardPage(objectSelectionPage);
						AddWizardPage(viewObjectsViewCustomizationPage);
						break;
					case HomePageActionType.Copy:
						AddWizardPage(actionNamePage);
						AddWizardPage(copyActionObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case HomePageActionType.ModifyExchangeProperties:
						AddWizardPage(actionNamePage);
						AddWizardPage(editExchangePropertiesObjectSelectionPage);
						AddWizardPage(editExchangePropertiesCustomizationPage);
						break;
					case HomePageActionType.ManageGroupMembership:
						AddWizardPage(actionNamePage);
						AddWizardPage(groupMembershipTargetObjectPage);
						AddWizardPage(groupMembershipParametersPage);
						break;
					default:
						AddWizardPage(selectActionPage);
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						AddWizardPage(targetGroupSelectionPage);
						AddWizardPage(viewObjectsActionNamePage);
						AddWizardPage(copyActionObjectSelectionPage);
						AddWizardPage(objectSelectionPage);
						AddWizardPage(singleObjectSelectionPage);
						AddWizardPage(multiSingleObjectSelectionPage);
						AddWizardPage(multiTypesObjectSelectionPage);
						AddWizardPage(viewObjectsViewCustomizationPage);
						AddWizardPage(editExchangePropertiesObjectSelectionPage);
						AddWizardPage(editExchangePropertiesCustomizationPage);
						AddWizardPage(moveMboxObjectSelectionPage);
						AddWizardPage(moveMboxParametersPage);
						AddWizardPage(createMboxParametersPage);
						AddWizardPage(createMboxTargetObjectPage);
						AddWizardPage(editOffice365PropertiesParametersPage);
						AddWizardPage(editOffice365PropertiesTargetObjectPage);
						AddWizardPage(resetPasswordParametersPage);
						AddWizardPage(groupMembershipParametersPage);
						AddWizardPage(smsSettingsPage);
						AddWizardPage(customCommandTargetObjectPage);
						AddWizardPage(groupMembershipTargetObjectPage);						
						break;
				}
			}
			else
			{
				// In edit mode the action type comes from the loaded settings, so only that
				// action's pages are hosted, in step order; SelectActionPage appears only for
				// LinkToURL, and an unlisted type such as None adds no pages.
				switch (ActionType)
				{
					case (HomePageActionType.CustomCommand):
						AddWizardPage(actionNamePage);
						AddWizardPage(customCommandTargetObjectPage);
						break;
					case (HomePageActionType.EditO365Properties):
						AddWizardPage(actionNamePage);
						AddWizardPage(editOffice365PropertiesTargetObjectPage);
						AddWizardPage(editOffice365PropertiesParametersPage);
						break;
					case (HomePageActionType.CreateNew):
						AddWizardPage(actionNamePage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case (HomePageActionType.Modify):
						AddWizardPage(actionNamePage);
						AddWizardPage(singleObjectSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case (HomePageActionType.Copy):
						AddWizardPage(actionNamePage);
						AddWizardPage(copyActionObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case (HomePageActionType.ViewObjects):
						AddWizardPage(viewObjectsActionNamePage);
						AddWizardPage(objectSelectionPage);
						AddWizardPage(viewObjectsViewCustomizationPage);
						break;
					case (HomePageActionType.ResetPassword):
						AddWizardPage(actionNamePage);
						AddWizardPage(multiSingleObjectSelectionPage);
						AddWizardPage(resetPasswordParametersPage);
						break;
					case (HomePageActionType.CreateMailbox):
						AddWizardPage(actionNamePage);
						AddWizardPage(createMboxTargetObjectPage);
						AddWizardPage(createMboxParametersPage);
						break;
					case (HomePageActionType.MoveMailbox):
						AddWizardPage(actionNamePage);
						AddWizardPage(moveMboxObjectSelectionPage);
						AddWizardPage(moveMboxParametersPage);
						break;
					case (HomePageActionType.ModifyExchangeProperties):
						AddWizardPage(actionNamePage);
						AddWizardPage(editExchangePropertiesObjectSelectionPage);
						AddWizardPage(editExchangePropertiesCustomizationPage);
						break;
					case HomePageActionType.ManageGroupMembership:
						AddWizardPage(actionNamePage);
						AddWizardPage(groupMembershipTargetObjectPage);
						AddWizardPage(groupMembershipParametersPage);
						break;
					case HomePageActionType.Delete:
						AddWizardPage(actionNamePage);
						AddWizardPage(multiTypesObjectSelectionPage);
						break;
					case (HomePageActionType.EnableAccount):
					case (HomePageActionType.DisableAccount):
						AddWizardPage(actionNamePage);
						AddWizardPage(multiTypesObjectSelectionPage);
						break;
					case (HomePageActionType.UnlockAccount):
						AddWizardPage(actionNamePage);
						AddWizardPage(multiSingleObjectSelectionPage);
						break;
					case (HomePageActionType.ChangePassowrd):
						AddWizardPage(actionNamePage);
						break;
					case (HomePageActionType.Move):
						AddWizardPage(actionNamePage);
						AddWizardPage(multiTypesObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						break;
					case (HomePageActionType.AddToGroup):
					case (HomePageActionType.RemoveFromGroup):
						AddWizardPage(actionNamePage);
						AddWizardPage(multiTypesObjectSelectionPage);
						AddWizardPage(targetGroupSelectionPage);
						break;
					case (HomePageActionType.LinkToURL):
						AddWizardPage(selectActionPage);
						AddWizardPage(actionNamePage);
						break;
					case (HomePageActionType.SendSms):
						AddWizardPage(actionNamePage);
						AddWizardPage(multiTypesObjectSelectionPage);
						AddWizardPage(smsSettingsPage);
						break;
				}
			}
		}

		/// <summary>
		/// Sets default action name, description and confirmation (if any) depending on action type.
		/// </summary>
		private void SetDefaultActionNameDescriptionConfirmation()
		{
			// Types without an initializer, such as None, keep their current texts.
			if (initializers.ContainsKey(this.ActionType))
				initializers[this.ActionType].Invoke(this);
		}

		/// <summary>
		/// Returns the missing resource key, so the key text stands in for the template passed to
		/// string.Format.
		/// </summary>
		private static string Fail(string invalidKey)
		{
			return invalidKey;
		}

		/// <summary>
		/// MailboxEnabledUser and any recipient type not listed use the mailbox texts; every
		/// mail-enabled type shares the "editExchangeMailActionName" name and differs only in the
		/// description.
		/// </summary>
		private static void SetEditExchangePropertiesActionNameDescriptionAndConfirmation(HomePageActionWizard w)
		{
			w.actionConfirmation = string.Empty;
			switch (w.ExchangePropRecipentType)
			{
				case RecipientType.MailboxEnabledUser:
				default:
					w.actionName = w.resources.GetString("editExchangeMailboxActionName");
					w.actionDescription = w.resources.GetString("editExchangeMailboxUserActionDescription");
					break;
				case RecipientType.MailEnabledUser:
					w.actionName = w.resources.GetString("editExchangeMailActionName");
					w.actionDescription = w.resources.GetString("editExchangeMailUserActionDescription");
					break;
				case RecipientType.MailEnabledContact:
					w.actionName = w.resources.GetString("editExchangeMailActionName");
					w.actionDescription = w.resources.GetString("editExchangeMailContactActionDescription");
					break;
				case RecipientType.MailEnabledGroup:
					w.actionName = w.resources.GetString("editExchangeMailActionName");
					w.actionDescription = w.resources.GetString("editExchangeMailGroupActionDescription");
					break;
				case RecipientType.MailEnabledUserAndContact:
					w.actionName = w.resources.GetString("editExchangeMailActionName");
					w.actionDescription = w.resources.GetString("editExchangeMailUserOrContactActionDescription");
					break;
			}
		}

		/// <summary>
		/// Fixed O365 texts with an empty confirmation.
		/// </summary>
		private static void SetEditO365PropertiesActionNameDescriptionAndConfirmation(HomePageActionWizard w)
		{
			w.actionName = w.resources.GetString("editOffice365PropertiesActionName");
			w.ActionDescription = w.resources.GetString("editOffice365PropertiesActionDescription");
			w.actionConfirmation = string.Empty;
		}

		/// <summary>
		/// Leaves the texts unchanged when CustomCommandId matches no fetched command, for example
		/// while no command has been chosen and the id is still Guid.Empty.
		/// </summary>
		private static void SetCustomCommandActionNameDescriptionAndConfirmation(HomePageActionWizard w)
		{
			var info = w.GetCustomCommandInfo(w.CustomCommandId);
			if (info == null)
				return;
			w.actionName = info.Name;
			w.ActionDescription = info.Description;
			w.actionConfirmation = info.Confirmation;
		}

		/// <summary>
		/// Formats the id in "D" form (32 hex digits with hyphens, no braces) and compares it
		/// case-insensitively with each command's Id string; returns null when none matches.
		/// </summary>
		private CustomCommandInfo GetCustomCommandInfo(Guid id)
		{
			string guidString = id.ToString("D");
			return customCommands.FirstOrDefault(info => cmp.Equals(guidString, info.Id));
		}

		/// <summary>
		/// Sets target selection, allowed object types, default object types for all actions. 
		/// </summary>
		private void SetDefaultActionTargetSelectionObjectTypesSettings()
		{
			// Resets the search flags, DNs, filter text and type lists for every action type; the
			// "only" flags for container, filter and multiple selection are not changed here.
			TargetContainerAutoStartSearch = true;
			TargetGroupAutoStartSearch = true;
			TargetObjectAutoStartSearch = true;
			TargetObjectSpecificDN = string.Empty;
			TargetObjectBaseContainerDn = string.Empty;
			targetObjectSelectionFilter = string.Empty;
			// Cleared in place so the references handed out by AllowedObjectTypes and
			// DefaultObjectTypes stay valid.
			allowedObjectsTypes.Clear();
			defaultObjectTypes.Clear();
			allowOtherObjectTypes = false;
			switch (ActionType)
			{
				case HomePageActionType.Modify:
					// Modify and Copy restrict selection to the chosen object type, so
					// ActionObjectType must be set before this runs.
					allowedObjectsTypes.Add(ActionObjectType);
					break;
				case HomePageActionType.Copy:
					allowedObjectsTypes.Add(ActionObjectType);
					break;
				case HomePageActionType.CustomCommand:
					var info = GetCustomCommandInfo(CustomCommandId);
					if (info != null)
					{
						// Copies the command's object types in their enumeration order.
						allowedObjectsTypes.AddRange(info.ObjectTypes);
						// When both user classes are listed, inetOrgPerson is dropped and "user"
						// stands for both; IndexOf and Remove compare case-sensitively here,
						// unlike cmp.
						if (allowedObjectsTypes.IndexOf("inetOrgPerson") != -1 && allowedObjectsTypes.IndexOf("user") != -1)
							allowedObjectsTypes.Remove("inetOrgPerson");
					}					
					break;
				case HomePageActionType.EnableAccount:
				case HomePageActionType.DisableAccount:
					// Default and allowed types are filled separately: for EnableAccount and
					// DisableAccount the defaults hold computer and user while the allowed list
					// holds only user.
					defaultObjectTypes.Add("computer");
					defaultObjectTypes.Add("user");
					allowedObjectsTypes.Add("user");
					break;
				case HomePageActionType.ResetPassword:
				case HomePageActionType.UnlockAccount:
				case HomePageActionType.CreateMailbox:
				case HomePageActionType.MoveMailbox:
					allowedObjectsTypes.Add("user");
					break;
				case HomePageActionType.SendSms:
					allowedObjectsTypes.Add("user");
					allowedObjectsTypes.Add("contact");
					break;
				case HomePageActionType.Move:
					// Only Move switches the type restriction on by default; for other types the
					// flag keeps its previous value.
					AllowSelectingObjectsOfSpecificTypesOnly = true;
					defaultObjectTypes.Add("computer");
					defaultObjectTypes.Add("contact");
					defaultObjectTypes.Add("container");
					defaultObjectTypes.Add("group");
					defaultObjectTypes.Add("user");
					defaultObjectTypes.Add("organizationalUnit");
					allowedObjectsTypes.Add("computer");
					allowedObjectsTypes.Add("contact");
					allowedObjectsTypes.Add("group");
					allowedObjectsTypes.Add("user");
					break;
				case HomePageActionType.Delete:
					defaultObjectTypes.Add("computer");
					defaultObjectTypes.Add("contact");
					defaultObjectTypes.Add("container");
					defaultObjectTypes.Add("group");
					defaultObjectTypes.Add("user");
					defaultObjectTypes.Add("organizationalUnit");
					allowedObjectsTypes.Add("computer");
					allowedObjectsTypes.Add("contact");
					allowedObjectsTypes.Add("group");
					allowedObjectsTypes.Add("user");
					break;
				case HomePageActionType.AddToGroup:
				case HomePageActionType.RemoveFromGroup:
					defaultObjectTypes.Add("computer");
					defaultObjectTypes.Add("contact");
					defaultObjectTypes.Add("group");
					defaultObjectTypes.Add("user");
					allowedObjectsTypes.Add("user");
					break;
				case HomePageActionType.ManageGroupMembership:
					allowedObjectsTypes.Add("group");
					break;
			}
			// These four actions may also target object types outside the allowed list.
			if (ActionType.In(HomePageActionType.Move, HomePageActionType.Copy, HomePageActionType.ViewObjects, HomePageActionType.Delete))
				allowOtherObjectTypes = true;
		}
		#endregion

		#region Action Settings Methods
		/// <summary>
		/// Creates a settings class which represents action type.
		/// </summary>
		private WebInterfaceHomeActionSettings CreateActionSettings()
		{
			// Returns a new settings object of the class matching ActionType for this
			// configuration type, or null for None and any type not listed; the add-mode Closing
			// handler fills it with SaveActionSettings.
			switch (ActionType)
			{
				case(HomePageActionType.CreateNew):
					return new WebInterfaceCreateObjectHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.Modify):
					return new WebInterfaceModifyObjectHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.Copy):
					return new WebInterfaceCopyObjectHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.ResetPassword):
					return new WebInterfaceResetPasswordHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.ChangePassowrd):
					return new WebInterfaceChangePasswordHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.EnableAccount):
					return new WebInterfaceEnableAccountHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.DisableAccount):
					return new WebInterfaceDisableAccountHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.UnlockAccount):
					return new WebInterfaceUnlockAccountHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.Move):
					return new WebInterfaceMoveObjectHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.AddToGroup):
					return new WebInterfaceAddGroupMemberHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.RemoveFromGroup):
					return new WebInterfaceRemoveGroupMemberHomeActionSettings(configurationSettings.ConfigurationType);
				case HomePageActionType.ManageGroupMembership:
					return new WebInterfaceManageGroupMembershipHomeActionSettings(configurationSettings.ConfigurationType);
				case HomePageActionType.Delete:
					return new WebInterfaceDeleteObjectHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.CreateMailbox):
					return new WebInterfaceCreateMailboxHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.ViewObjects):
					return new WebInterfaceViewObjectsHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.SendSms):
					return new WebInterfaceSendSmsHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.CustomCommand):
					return new WebInterfaceCustomCommandHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.LinkToURL):
					return new WebInterfaceExternalLinkHomeActionSettings(configurationSettings.ConfigurationType);
				case (HomePageActionType.ModifyExchangeProperties):
					return new WebInterfaceModifyExchangePropertiesHomeActionSettings(configurationSettings.ConfigurationType);
				case HomePageActionType.MoveMailbox:
					return new WebInterfaceMoveMailboxHomeActionSettings(configurationSettings.ConfigurationType);
				case HomePageActionType.EditO365Properties:
					return new O365.HPASettings(configurationSettings.ConfigurationType);
				default:
					return null;
			}
		}

		/// <summary>
		/// Saves current values to modify current Home Page action settings instead of creating a new one.
		/// </summary>
		private void SaveActionSettings()
		{
			// Dispatches on ActionType and casts actionSettings to the matching class; the cast
			// throws InvalidCastException if the object's class and ActionType disagree, so
			// ActionType must not change after the object is created or loaded. Types not listed
			// write nothing.
			switch (ActionType)
			{
				case (HomePageActionType.CreateNew):
					SaveCreateObjectActionSettings((WebInterfaceCreateObjectHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.Modify):
					SaveModifyObjectActionSettings((WebInterfaceModifyObjectHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.Copy):
					SaveCopyObjectActionSettings((WebInterfaceCopyObjectHomeActionSettings) actionSettings);
					break;
				case (HomePageActionType.ViewObjects):
					SaveViewObjectsActionSettings((WebInterfaceViewObjectsHomeActionSettings) actionSettings);
					break;
				case (HomePageActionType.ChangePassowrd):
				case (HomePageActionType.EnableAccount):
				case (HomePageActionType.DisableAccount):
				case (HomePageActionType.UnlockAccount):
				case (HomePageActionType.Delete):
					// These five actions need only the name texts and the target object selection.
					SaveTargetObjectActionSettings((WebInterfaceTargetObjectHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.ResetPassword):
					SaveActionSettings((WebInterfaceResetPasswordHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.CreateMailbox):
					SaveActionSettings((WebInterfaceCreateMailboxHomeActionSettings) actionSettings);
					break;
				case (HomePageActionType.MoveMailbox):
					SaveActionSettings((WebInterfaceMoveMailboxHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.EditO365Properties):
					SaveActionSettings((O365.HPASettings)actionSettings);
					break;
				case (HomePageActionType.CustomCommand):
					SaveCustomCommandActionSettings((WebInterfaceCustomCommandHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.Move):
					SaveMoveObjectActionSettings((WebInterfaceMoveObjectHomeActionSettings) actionSettings);
					break;
				case (HomePageActionType.AddToGroup):
				case (HomePageActionType.RemoveFromGroup):
					SaveChangeGroupMembershipActionSettings((WebInterfaceChangeGroupMemberHomeActionSettings) actionSettings);
					break;
				case (HomePageActionType.ManageGroupMembership):
					SaveActionSettings((WebInterfaceManageGroupMembershipHomeActionSettings) actionSettings);
					break;
				case (HomePageActionType.SendSms):
					SaveSendSmsActionSettings((WebInterfaceSendSmsHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.LinkToURL):
					SaveExternalLinkActionSettings((WebInterfaceExternalLinkHomeActionSettings)actionSettings);
					break;
				case (HomePageActionType.ModifyExchangeProperties):
					SaveModifyExchangePropertiesActionSettings((WebInterfaceModifyExchangePropertiesHomeActionSettings) actionSettings);
					break;
			}
		}

		/// <summary>
		/// Acts only when the parameters follow the defaults: they are then replaced by the
		/// create-mailbox properties of the "exchangeTasks" operation, found by case-insensitive
		/// name, or by built-in defaults when that operation or its parameter type is absent.
		/// Parameters with UseDefault false stay as edited.
		/// </summary>
		private void TryParametersReset(Settings.HomePage.CreateMailbox.HPAParametersSettings hpaParams)
		{
			if (hpaParams.UseDefault)
			{
				WebInterfaceOperationSettings exchangeOp = configurationSettings.OperationsSettings.Operations.FirstOrDefault(o => cmp.Equals("exchangeTasks", o.Name));
				if (exchangeOp != null && exchangeOp.Parameters is WebInterfaceExchangeTaskOperationParametersSettings)
				{
					Settings.HomePage.CreateMailbox.ParametersSettings exchangeOpParam = ((WebInterfaceExchangeTaskOperationParametersSettings)exchangeOp.Parameters).CreateMailboxProperties;
					exchangeOpParam.CopyTo(hpaParams);
				}
				else
				{
					hpaParams.ResetToDefault();
				}
				// Set again after CopyTo or ResetToDefault so the object stays marked as following
				// the defaults, whatever those calls wrote.
				hpaParams.UseDefault = true;
			}
		}
		/// <summary>
		/// Copies the wizard's parameters into the action and then, when UseDefault is set,
		/// overwrites them with the current operation defaults, so such an action holds the
		/// defaults in force at save time.
		/// </summary>
		private void SaveActionSettings(Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.WebInterfaceCreateMailboxHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			CreateMailboxParameters.CopyTo(action.ParametersSettings);
			TryParametersReset(action.ParametersSettings);
		}
		/// <summary>
		/// Same pattern as the create-mailbox overload, reading the move-mailbox properties of the
		/// "exchangeTasks" operation.
		/// </summary>
		private void TryParametersReset(Settings.HomePage.MoveMailbox.HPAParametersSettings hpaParams)
		{
			if (hpaParams.UseDefault)
			{
				WebInterfaceOperationSettings exchangeOp = configurationSettings.OperationsSettings.Operations.FirstOrDefault(o => cmp.Equals("exchangeTasks", o.Name));
				if (exchangeOp != null && exchangeOp.Parameters is WebInterfaceExchangeTaskOperationParametersSettings)
				{
					Settings.HomePage.MoveMailbox.ParametersSettings exchangeOpParam = ((WebInterfaceExchangeTaskOperationParametersSettings)exchangeOp.Parameters).MoveMailboxProperties;
					exchangeOpParam.CopyTo(hpaParams);
				}
				else
				{
					hpaParams.ResetToDefault();
				}
				hpaParams.UseDefault = true;
			}			
		}
		/// <summary>
		/// Saves target selection, copies the move-mailbox parameters, then refreshes them from the
		/// operation defaults when UseDefault is set.
		/// </summary>
		private void SaveActionSettings(Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.WebInterfaceMoveMailboxHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			MoveMailboxParameters.CopyTo(action.ParametersSettings);
			TryParametersReset(action.ParametersSettings);
		}
		/// <summary>
		/// O365 parameters are copied as edited, with no defaults step.
		/// </summary>
		private void SaveActionSettings(Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.O365.HPASettings action)
		{
			SaveTargetObjectActionSettings(action);
			EditO365Parameters.CopyTo(action.ParametersSettings);
		}
		/// <summary>
		/// Same pattern, reading the Parameters of the "resetPassword" operation, or built-in
		/// defaults when that operation or its parameter type is absent.
		/// </summary>
		private void TryParametersReset(Settings.HomePage.ResetPassword.HPAParametersSettings hpaParams)
		{
			if (hpaParams.UseDefault)
			{
				Settings.WebInterfaceOperationSettings resetPasswordOp = configurationSettings.OperationsSettings.Operations.FirstOrDefault(o => cmp.Equals("resetPassword", o.Name));
				if (resetPasswordOp != null && resetPasswordOp.Parameters is Settings.HomePage.ResetPassword.OperationParametersSettings)
				{
					Settings.HomePage.ResetPassword.OperationParametersSettings opParam = (Settings.HomePage.ResetPassword.OperationParametersSettings)resetPasswordOp.Parameters;
					opParam.Parameters.CopyTo(hpaParams);
				}
				else
				{
					hpaParams.ResetToDefault();
				}
				hpaParams.UseDefault = true;
			}
		}
		/// <summary>
		/// Saves target selection, copies the reset-password parameters, then refreshes them from
		/// the operation defaults when UseDefault is set.
		/// </summary>
		private void SaveActionSettings(Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.WebInterfaceResetPasswordHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			ResetPasswordParameters.CopyTo(action.ParametersSettings);
			TryParametersReset(action.ParametersSettings);
		}

		/// <summary>
		/// CreateNew has no target object, so only the texts, object type, parent container, form
		/// and predefined fields are written.
		/// </summary>
		private void SaveCreateObjectActionSettings(WebInterfaceCreateObjectHomeActionSettings action)
		{
			SaveActionNameSettings(action);
			action.ObjectType = ActionObjectType;
			SaveActionTargetContainerSettings(action.ParentContainerSelectionInfoSettings);
			SaveActionCustomFormViewSettings(action.CustomFormView);
			action.UseCustomFormView = UseCustomForm;
			SaveActionPredefinedFields(action.PredefinedFields);
		}

		/// <summary>
		/// The recipient type is stored, then the edited Exchange property values are copied from
		/// the control data bag into the action's property tree.
		/// </summary>
		private void SaveModifyExchangePropertiesActionSettings(WebInterfaceModifyExchangePropertiesHomeActionSettings action)
		{
			action.RecipientType = ExchangePropRecipentType;
			SaveTargetObjectActionSettings(action);
			WinPropTree.Copy(ExchangePropControlData.Bag, action.ExchangeProperties);
		}

		/// <summary>
		/// Writes target selection, object type, form choice and predefined fields; the form is
		/// written before the flag saying whether it is used.
		/// </summary>
		private void SaveModifyObjectActionSettings(WebInterfaceModifyObjectHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			action.ObjectType = ActionObjectType;
			SaveActionCustomFormViewSettings(action.CustomFormView);
			action.UseCustomFormView = UseCustomForm;
			SaveActionPredefinedFields(action.PredefinedFields);
		}

		private void SaveMoveObjectActionSettings(WebInterfaceMoveObjectHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			SaveActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
		}

		/// <summary>
		/// Writes the selection of the source object and the container for the new object, along
		/// with form and predefined fields.
		/// </summary>
		private void SaveCopyObjectActionSettings(WebInterfaceCopyObjectHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			action.ObjectType = ActionObjectType;
			SaveActionCustomFormViewSettings(action.CustomFormView);
			action.UseCustomFormView = UseCustomForm;
			SaveActionPredefinedFields(action.PredefinedFields);
			SaveActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
		}
		

		/// <summary>
		/// Writes target selection, object type and the details view choice.
		/// </summary>
		private void SaveViewObjectsActionSettings(WebInterfaceViewObjectsHomeActionSettings action)
		{
			SaveActionNameSettings(action);
			action.ObjectType = ActionObjectType;
			SaveTargetObjectActionSettings(action);
			SaveActionCustomDetailsViewSettings(action.CustomDetailsView);
			action.UseCustomDetailsView = UseCustomDetailsView;
		}

		/// <summary>
		/// Target objects and the group selection are stored separately for AddToGroup and
		/// RemoveFromGroup.
		/// </summary>
		private void SaveChangeGroupMembershipActionSettings(WebInterfaceChangeGroupMemberHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			SaveActionGroupSelectionSettings(action.GroupSelectionInfoSettings);
		}

		/// <summary>
		/// The target of this action is a group, so the wizard's object-selection fields are
		/// written into GroupSelectionInfoSettings: filter and base container only when their flags
		/// are on, otherwise empty strings.
		/// </summary>
		private void SaveActionSettings(WebInterfaceManageGroupMembershipHomeActionSettings action)
		{
			SaveActionNameSettings(action);
			WebInterfaceGroupSelectionInfoSettings settings = action.GroupSelectionInfoSettings;
			if (allowSelectingObjectsMatchingFilterOnly)
				settings.LdapFilter = targetObjectSelectionFilter;
			else
				settings.LdapFilter = string.Empty;
			if (allowSelectingUnderSpecificObjectsOnly)
				settings.BaseContainerDN = TargetObjectBaseContainerDn;
			else
				settings.BaseContainerDN = string.Empty;
			settings.ForcedSelectedGroupDn = ForcedSelectedGroupDn;
			// Translate throws ArgumentOutOfRangeException for a selection type outside the three
			// it handles.
			settings.SelectionType = Translate(TargetSelectionType);
			settings.AutoStartSearch = TargetObjectAutoStartSearch;
			GroupMembershipParameters.CopyTo(action.Parameters);

		}

		/// <summary>
		/// SMS actions add the default text and whether it must be used.
		/// </summary>
		private void SaveSendSmsActionSettings(WebInterfaceSendSmsHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			action.DefaultText = defaultText;
			action.ForceUseDefaultText = forceUseDefaultText;
		}

		/// <summary>
		/// External links have no target object, only texts, URL and the new-window flag.
		/// </summary>
		private void SaveExternalLinkActionSettings(WebInterfaceExternalLinkHomeActionSettings action)
		{
			SaveActionNameSettings(action);
			action.ExternalUrl = LinkToURL;
			action.OpenInNewWindow = openInNewWindow;
		}

		/// <summary>
		/// Custom command actions add the command id to the common target selection.
		/// </summary>
		private void SaveCustomCommandActionSettings(WebInterfaceCustomCommandHomeActionSettings settings)
		{
			SaveTargetObjectActionSettings(settings);
			settings.CustomCommandId = CustomCommandId;
		}

		/// <summary>
		/// Saves common action name, description and confirmation values for all task.
		/// </summary>
		private void SaveActionNameSettings(WebInterfaceHomeActionSettings action)
		{
			action.Name = actionName;
			action.Description = actionDescription;
			action.Confirmation = actionConfirmation;
		}

		/// <summary>
		/// Copies the wizard form when the custom form is on; otherwise, if the wizard copy reports
		/// changes, the stored form is emptied, and if not the stored form is left as it was.
		/// </summary>
		private void SaveActionCustomFormViewSettings(WebInterfaceObjectFormViewSettings settings)
		{
			if (UseCustomForm)
			{
				CustomFormSettings.CopyTo(settings);
			}
			else if (CustomFormSettings.IsModified())
			{
				settings.Sections.Clear();
				settings.DisplaySectionNavigationLinks = false;
			}
		}

		/// <summary>
		/// Same three-way rule as SaveActionCustomFormViewSettings, for the details view.
		/// </summary>
		private void SaveActionCustomDetailsViewSettings(WebInterfaceObjectDetailsViewSettings settings)
		{
			if (UseCustomDetailsView)
			{
				CustomDetailsViewSettings.CopyTo(settings);
			}
			else if (CustomDetailsViewSettings.IsModified())
			{
				settings.Sections.Clear();
				settings.DisplaySectionNavigationLinks = false;
			}
		}

		private void SaveActionPredefinedFields(IDictionary<string, string> fieldMap)
		{
			// Replaces the stored pairs with the wizard's; the indexer overwrites rather than
			// throws on a repeated key.
			fieldMap.Clear();
			foreach (var kv in predefinedFields)
				fieldMap[kv.Key] = kv.Value;
			
		}

		/// <summary>
		/// Turns the wizard flags into stored values, blanking each string whose flag is off so
		/// LoadActionTargetContainerSettings can recover the flag from it. Example: subtree only,
		/// no forced default, root disallowed, default container chosen gives RootContainerDN =
		/// rootContainerDn, CanRootContainerBeSelected = false, DefaultContainerDn =
		/// targetContainerDn, ForceUseDefaultContainer = false.
		/// </summary>
		private void SaveActionTargetContainerSettings(WebInterfaceContainerSelectionSettings settings)
		{
			if (allowSelectingOnlySubtree && !alwaysUseDefaultContainer)
				settings.RootContainerDN = rootContainerDn;
			else
				settings.RootContainerDN = string.Empty;
			// False only when all three hold: a subtree restriction applies, the default container
			// is not forced, and root selection is disallowed.
			settings.CanRootContainerBeSelected = !allowSelectingOnlySubtree || alwaysUseDefaultContainer || !disallowSelectingRootContainer;
			if (selectDefaultTargetContainer)
				settings.DefaultContainerDn = targetContainerDn;
			else
				settings.DefaultContainerDn = string.Empty;
			// Forcing needs a chosen default container. Example: alwaysUseDefaultContainer true
			// but no default chosen gives an empty root DN and default DN,
			// ForceUseDefaultContainer false, and the OU-only and filter settings still written
			// from their flags.
			settings.ForceUseDefaultContainer = alwaysUseDefaultContainer && selectDefaultTargetContainer;
			// The OU-only and filter restrictions are dropped whenever ForceUseDefaultContainer is
			// true.
			settings.SelectOrganizationalUnitsOnly = allowSelectingOUsOnly && !settings.ForceUseDefaultContainer;
			if (selectContainerMatchingFilterOnly && !settings.ForceUseDefaultContainer)
				settings.LdapFilter = targetContainerSelectionFilter;
			else
				settings.LdapFilter = string.Empty;
			// Auto-start is stored in every case.
			settings.AutoStartSearch = TargetContainerAutoStartSearch;
		}

		/// <summary>
		/// Saves action settings related to task which require any type of TargetObjectSelectionSettings.
		/// </summary>
		/// <param name="action">Could be all task which require target object.</param>
		private void SaveTargetObjectActionSettings(WebInterfaceTargetObjectHomeActionSettings action)
		{
			// Names first, then the selection rules; every target-based Save* method goes through
			// here.
			SaveActionNameSettings(action);
			SaveActionTargetObjectSelectionSettings(action.TargetObjectSelectionSettings);
		}

		/// <summary>
		/// Saves values into TargetObjectSelectionSettings instance which defines how target object should be selected.
		/// Defines object selection type, base containter DN, Ldap filter, allowed object types and so on.
		/// </summary>
		/// <param name="settings">TargetObjectSelectionSettings instance.</param>
		private void SaveActionTargetObjectSelectionSettings(WebInterfaceTargetObjectSelectionInfoSettings settings)
		{
			// Every field is cleared first so values belonging to another selection mode are not
			// kept.
			settings.SelectionType = TargetSelectionType;
			settings.SelectSpecificObjectDN = string.Empty;
			settings.AllowMultipleSelection = false;
			settings.BaseContainerDn = string.Empty;
			settings.AllowedObjectTypes.Clear();
			settings.LdapFilter = string.Empty;
			// For SelectSelf no case matches, so all fields stay cleared and AutoStartSearch is
			// not written.
			switch (settings.SelectionType)
			{
				// A specific object needs only its DN; returning here leaves AutoStartSearch
				// unwritten.
				case TargetObjectSelectionType.SelectSpecificObject:
					settings.SelectSpecificObjectDN = targetObjectSpecificDN;
					return;
				// Restrictions are written only when their flags are on; the type list also needs
				// CanSelectObjectTypes, so for example ResetPassword never stores allowed types.
				case TargetObjectSelectionType.AllowUserSelectObject:
					settings.AllowMultipleSelection = allowMultipleSelection;
					if (allowSelectingUnderSpecificObjectsOnly)
						settings.BaseContainerDn = TargetObjectBaseContainerDn;
					if (AllowSelectingObjectsOfSpecificTypesOnly && CanSelectObjectTypes())
						settings.AllowedObjectTypes.AddRange(allowedObjectsTypes);
					if (allowSelectingObjectsMatchingFilterOnly)
						settings.LdapFilter = targetObjectSelectionFilter;
					// AutoStartSearch is written only in this mode.
					settings.AutoStartSearch = TargetObjectAutoStartSearch;
					break;
			}
		}

		/// <summary>
		/// Saves values into GroupSelectionInfoSettings instance which defines how target group 
		/// should be selected: group scope and type, base group distingiushed name or Ldap filter, etc.
		/// </summary>
		private void SaveActionGroupSelectionSettings(WebInterfaceGroupSelectionInfoSettings settings)
		{
			// A forced group overrides every other group restriction: multiple selection, base
			// container, type and scope, and filter are all written as off or empty when
			// alwaysModifySpecifiedGroup is set.
			if (alwaysModifySpecifiedGroup)
			{
				settings.SelectionType = GroupSelectionType.ForceUseSpecifiedGroup;
				settings.ForcedSelectedGroupDn = ForcedSelectedGroupDn;
			}
			else
			{
				settings.SelectionType = GroupSelectionType.AllowUserSelectGroup;
				settings.ForcedSelectedGroupDn = string.Empty;
			}
			settings.AllowMultipleSelection = allowGroupMultipleSelection && !alwaysModifySpecifiedGroup;
			if (allowSelectingGroupsUnderSpecificObjectOnly && !alwaysModifySpecifiedGroup)
				settings.BaseContainerDN = targetGroupBaseContainerDn;
			else
				settings.BaseContainerDN = string.Empty;
			// Types and scopes are saved together; None for both means no restriction, which
			// LoadActionGroupSelectionSettings reads back as the flag being off.
			if (allowSelectingGroupsOfSpecificTypesOnly && !alwaysModifySpecifiedGroup)
			{
				settings.GroupScope = allowedGroupScopes;
				settings.GroupType = allowedGroupTypes;
			}
			else
			{
				settings.GroupScope = SearchGroupScopes.None;
				settings.GroupType = SearchGroupTypes.None;
			}
			if (allowSelectingGroupsMatchingFilterOnly && !alwaysModifySpecifiedGroup)
				settings.LdapFilter = targetGroupSelectionFilter;
			else
				settings.LdapFilter = string.Empty;
			// Auto-start is stored whether or not a group is forced.
			settings.AutoStartSearch = TargetGroupAutoStartSearch;
		}

		/// <summary>
		/// Loads action settings to be modified.
		/// </summary>
		/// <param name="action"></param>
		private void LoadActionSettings(WebInterfaceHomeActionSettings action)
		{
			// ActionType is derived from the settings class, so the hosted pages and the later
			// SaveActionSettings follow the loaded object's kind; None falls to the default branch
			// and only the texts are read.
			ActionType = GetActionType(action);
			switch (ActionType)
			{
				case HomePageActionType.CreateNew:
					LoadActionSettings((WebInterfaceCreateObjectHomeActionSettings)action);
					break;
				case HomePageActionType.Modify:
					LoadActionSettings((WebInterfaceModifyObjectHomeActionSettings)action);
					break;
				case (HomePageActionType.ChangePassowrd):
				case (HomePageActionType.EnableAccount):
				case (HomePageActionType.DisableAccount):
				case (HomePageActionType.UnlockAccount):
				case (HomePageActionType.Delete):
					LoadTargetObjectActionSettings((WebInterfaceTargetObjectHomeActionSettings)action);
					break;
				case HomePageActionType.ResetPassword:
					LoadActionSettings((WebInterfaceResetPasswordHomeActionSettings)action);
					break;
				case HomePageActionType.CreateMailbox:
					LoadActionSettings((WebInterfaceCreateMailboxHomeActionSettings) action);
					break;
				case HomePageActionType.MoveMailbox:
					LoadActionSettings((WebInterfaceMoveMailboxHomeActionSettings)action);
					break;
				case (HomePageActionType.EditO365Properties):
					LoadActionSettings((O365.HPASettings)action);
					break;
				case HomePageActionType.Move:
					LoadActionSettings((WebInterfaceMoveObjectHomeActionSettings) action);
					break;
				case HomePageActionType.Copy:
					LoadActionSettings((WebInterfaceCopyObjectHomeActionSettings) action);
					break;
				case HomePageActionType.ViewObjects:
					LoadActionSettings((WebInterfaceViewObjectsHomeActionSettings)action);
					break;
				case (HomePageActionType.AddToGroup):
				case (HomePageActionType.RemoveFromGroup):
					LoadActionSettings((WebInterfaceChangeGroupMemberHomeActionSettings) action);
					break;
				case (HomePageActionType.ManageGroupMembership):
					LoadActionSettings((WebInterfaceManageGroupMembershipHomeActionSettings) action);
					break;
				case (HomePageActionType.CustomCommand):
					LoadActionSettings((WebInterfaceCustomCommandHomeActionSettings)action);
					break;
				case (HomePageActionType.LinkToURL):
					LoadActionSettings((WebInterfaceExternalLinkHomeActionSettings)action);
					break;
				case (HomePageActionType.SendSms):
					LoadActionSettings((WebInterfaceSendSmsHomeActionSettings)action);
					break;
				case (HomePageActionType.ModifyExchangeProperties):
					LoadActionSettings((WebInterfaceModifyExchangePropertiesHomeActionSettings) action);
					break;
				default:
					LoadActionNameSettings(action);
					break;
			}
		}

		/// <summary>
		/// Gets an appropriate type of home page action to be modified.
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		private static HomePageActionType GetActionType(WebInterfaceHomeActionSettings action)
		{
			// Checks run in order and the first match wins, so a class passing an earlier is test
			// is reported as that earlier type; an unknown class yields None.
			if (action is WebInterfaceCreateObjectHomeActionSettings)
				return HomePageActionType.CreateNew;
			if (action is WebInterfaceModifyObjectHomeActionSettings)
				return HomePageActionType.Modify;
			if (action is WebInterfaceCopyObjectHomeActionSettings)
				return HomePageActionType.Copy;
			if (action is WebInterfaceViewObjectsHomeActionSettings)
				return HomePageActionType.ViewObjects;
			if (action is WebInterfaceResetPasswordHomeActionSettings)
				return HomePageActionType.ResetPassword;
			if (action is WebInterfaceChangePasswordHomeActionSettings)
				return HomePageActionType.ChangePassowrd;
			if (action is WebInterfaceEnableAccountHomeActionSettings)
				return HomePageActionType.EnableAccount;
			if (action is WebInterfaceDisableAccountHomeActionSettings)
				return HomePageActionType.DisableAccount;
			if (action is WebInterfaceUnlockAccountHomeActionSettings)
				return HomePageActionType.UnlockAccount;
			if (action is WebInterfaceMoveObjectHomeActionSettings)
				return HomePageActionType.Move;
			if (action is WebInterfaceAddGroupMemberHomeActionSettings)
				return HomePageActionType.AddToGroup;
			if (action is WebInterfaceRemoveGroupMemberHomeActionSettings)
				return HomePageActionType.RemoveFromGroup;
			if (action is WebInterfaceManageGroupMembershipHomeActionSettings)
				return HomePageActionType.ManageGroupMembership;
			if (action is WebInterfaceDeleteObjectHomeActionSettings)
				return HomePageActionType.Delete;
			if (action is WebInterfaceCreateMailboxHomeActionSettings)
				return HomePageActionType.CreateMailbox;
			if (action is WebInterfaceMoveMailboxHomeActionSettings)
				return HomePageActionType.MoveMailbox;
			if (action is O365.HPASettings)
				return HomePageActionType.EditO365Properties;
			if (action is WebInterfaceSendSmsHomeActionSettings)
				return HomePageActionType.SendSms;
			if (action is WebInterfaceCustomCommandHomeActionSettings)
				return HomePageActionType.CustomCommand;
			if (action is WebInterfaceExternalLinkHomeActionSettings)
				return HomePageActionType.LinkToURL;
			if (action is WebInterfaceModifyExchangePropertiesHomeActionSettings)
				return HomePageActionType.ModifyExchangeProperties;
			return HomePageActionType.None;
		}

		/// <summary>
		/// Texts and target selection first, then the stored parameters are copied into the
		/// wizard's existing parameter object.
		/// </summary>
		private void LoadActionSettings(WebInterfaceResetPasswordHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			action.ParametersSettings.CopyTo(ResetPasswordParameters);
		}
		private void LoadActionSettings(WebInterfaceCreateMailboxHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			action.ParametersSettings.CopyTo(CreateMailboxParameters);
		}
		private void LoadActionSettings(WebInterfaceMoveMailboxHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			action.ParametersSettings.CopyTo(MoveMailboxParameters);
		}

		private void LoadActionSettings(Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.O365.HPASettings action)
		{
			LoadTargetObjectActionSettings(action);
			action.ParametersSettings.CopyTo(EditO365Parameters);
		}
		private void LoadActionNameSettings(WebInterfaceHomeActionSettings action)
		{
			actionName = action.Name;
			actionDescription = action.Description;
			actionConfirmation = action.Confirmation;
		}

		/// <summary>
		/// CreateNew has no target object. ActionObjectType is set before the form is loaded
		/// because LoadDefaultForm looks the default up by it.
		/// </summary>
		private void LoadActionSettings(WebInterfaceCreateObjectHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			LoadActionTargetContainerSettings(action.ParentContainerSelectionInfoSettings);
			ActionObjectType = action.ObjectType;
			LoadActionCustomFormViewSettings(action.UseCustomFormView, action.CustomFormView);
			LoadActionPredefinedFields(action.PredefinedFields);
		}

		/// <summary>
		/// A new control data object is built for the stored recipient type and then filled from
		/// the stored property tree.
		/// </summary>
		private void LoadActionSettings(WebInterfaceModifyExchangePropertiesHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			ExchangePropControlData = ControlDataBuilder.For(action.RecipientType);
			WinPropTree.Copy(action.ExchangeProperties, ExchangePropControlData.Bag);
			ExchangePropRecipentType = action.RecipientType;
		}
		
		/// <summary>
		/// ActionObjectType is set before LoadActionCustomFormViewSettings, which looks the editor
		/// form up by it.
		/// </summary>
		private void LoadActionSettings(WebInterfaceModifyObjectHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			ActionObjectType = action.ObjectType;
			LoadActionCustomFormViewSettings(action.UseCustomFormView, action.CustomFormView);
			LoadActionPredefinedFields(action.PredefinedFields);
		}

		private void LoadActionSettings(WebInterfaceMoveObjectHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			LoadActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
		}

		/// <summary>
		/// ActionObjectType is set before the container and form are loaded; the default form
		/// lookup matches on it.
		/// </summary>
		private void LoadActionSettings(WebInterfaceCopyObjectHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			LoadTargetObjectActionSettings(action);
			ActionObjectType = action.ObjectType;
			LoadActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
			LoadActionCustomFormViewSettings(action.UseCustomFormView, action.CustomFormView);
			LoadActionPredefinedFields(action.PredefinedFields);
		}

		/// <summary>
		/// ActionObjectType is set before the details view is loaded, since the default details
		/// view lookup matches on it.
		/// </summary>
		private void LoadActionSettings(WebInterfaceViewObjectsHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			LoadTargetObjectActionSettings(action);
			ActionObjectType = action.ObjectType;
			LoadActionCustomDetailsViewSettings(action.UseCustomDetailsView, action.CustomDetailsView);
		}

		private void LoadActionSettings(WebInterfaceChangeGroupMemberHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			LoadActionGroupSelectionSettings(action.GroupSelectionInfoSettings);
		}

		/// <summary>
		/// Mirror of the ManageGroupMembership save: the group selection is read back into the
		/// object-selection fields, each flag on exactly when its stored string is non-empty. The
		/// reset call first clears the type lists, DNs and search flags.
		/// </summary>
		private void LoadActionSettings(WebInterfaceManageGroupMembershipHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			SetDefaultActionTargetSelectionObjectTypesSettings();
			WebInterfaceGroupSelectionInfoSettings settings = action.GroupSelectionInfoSettings;
			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				this.allowSelectingObjectsMatchingFilterOnly = false;
				this.targetObjectSelectionFilter = string.Empty;
			}
			else
			{
				this.allowSelectingObjectsMatchingFilterOnly = true;
				this.targetObjectSelectionFilter = settings.LdapFilter;
			}
			if (string.IsNullOrEmpty(settings.BaseContainerDN))
			{
				this.allowSelectingUnderSpecificObjectsOnly = false;
				TargetObjectBaseContainerDn = string.Empty;
			}
			else
			{
				this.allowSelectingUnderSpecificObjectsOnly = true;
				TargetObjectBaseContainerDn = settings.BaseContainerDN;
			}
			// A null stored group DN becomes an empty string.
			ForcedSelectedGroupDn = settings.ForcedSelectedGroupDn ?? "";
			// Translate throws ArgumentOutOfRangeException for an unhandled stored selection type.
			TargetSelectionType = Translate(settings.SelectionType);
			TargetObjectAutoStartSearch = settings.AutoStartSearch;
			action.Parameters.CopyTo(GroupMembershipParameters);
		}

		/// <summary>
		/// Maps group selection modes one to one onto object selection modes; the other overload is
		/// its inverse, so a save and load round trip keeps the mode.
		/// </summary>
		private static TargetObjectSelectionType Translate(GroupSelectionType selectionType)
		{
			switch (selectionType)
			{
				case GroupSelectionType.ForceUseSpecifiedGroup:
					return TargetObjectSelectionType.SelectSpecificObject;
				case GroupSelectionType.AllowUserSelectGroup:
					return TargetObjectSelectionType.AllowUserSelectObject;
				case GroupSelectionType.SelectSelf:
					return TargetObjectSelectionType.SelectSelf;
				default:
					throw new ArgumentOutOfRangeException("selectionType");
			}
		}
		private static GroupSelectionType Translate(TargetObjectSelectionType selectionType)
		{
			switch (selectionType)
			{
				case TargetObjectSelectionType.SelectSelf:
					return GroupSelectionType.SelectSelf;
				case TargetObjectSelectionType.SelectSpecificObject:
					return GroupSelectionType.ForceUseSpecifiedGroup;
				case TargetObjectSelectionType.AllowUserSelectObject:
					return GroupSelectionType.AllowUserSelectGroup;
				default:
					throw new ArgumentOutOfRangeException("selectionType");
			}
		}
		
		/// <summary>
		/// The id is set first because LoadTargetObjectActionSettings resets the type lists, and
		/// for CustomCommand that reset looks the command up by CustomCommandId to fill the allowed
		/// types.
		/// </summary>
		private void LoadActionSettings(WebInterfaceCustomCommandHomeActionSettings action)
		{
			CustomCommandId = action.CustomCommandId;
			LoadTargetObjectActionSettings(action);
		}

		private void LoadActionSettings(WebInterfaceSendSmsHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			defaultText = action.DefaultText;
			forceUseDefaultText = action.ForceUseDefaultText;
		}

		private void LoadActionSettings(WebInterfaceExternalLinkHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			LinkToURL = action.ExternalUrl;
			openInNewWindow = action.OpenInNewWindow;
		}

		/// <summary>
		/// Loads values from common TargetObjectSelectionSettings used for modification.
		/// </summary>
		private void LoadTargetObjectActionSettings(WebInterfaceTargetObjectHomeActionSettings action)
		{
			// Every target-based Load* method goes through here: texts, then selection rules.
			LoadActionNameSettings(action);
			LoadActionTargetObjectSelectionSettings(action.TargetObjectSelectionSettings);
		}

		private void LoadActionTargetObjectSelectionSettings(WebInterfaceTargetObjectSelectionInfoSettings settings)
		{
			// Resets to the action's defaults first, then overlays the stored values.
			SetDefaultActionTargetSelectionObjectTypesSettings();
			TargetSelectionType = settings.SelectionType;
			TargetObjectSpecificDN = settings.SelectSpecificObjectDN;
			allowMultipleSelection = settings.AllowMultipleSelection;
			// A non-empty stored base DN switches the under-container restriction on; an empty one
			// switches it off.
			if (string.IsNullOrEmpty(settings.BaseContainerDn))
			{
				allowSelectingUnderSpecificObjectsOnly = false;
				TargetObjectBaseContainerDn = string.Empty;
			}
			else
			{
				allowSelectingUnderSpecificObjectsOnly = true;
				TargetObjectBaseContainerDn = settings.BaseContainerDn;
			}
			// Only for actions with selectable types is the allowed list replaced by the stored
			// one: three stored types turn the restriction on, none turn it off; for other types
			// such as ResetPassword the default "user" entry from the reset stays.
			if (CanSelectObjectTypes())
			{
				allowedObjectsTypes.Clear();
				allowedObjectsTypes.AddRange(settings.AllowedObjectTypes.ToList());
				AllowSelectingObjectsOfSpecificTypesOnly = allowedObjectsTypes.Count > 0;
			}
			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				this.allowSelectingObjectsMatchingFilterOnly = false;
				targetObjectSelectionFilter = string.Empty;
			}
			else
			{
				this.allowSelectingObjectsMatchingFilterOnly = true;
				this.targetObjectSelectionFilter = settings.LdapFilter;
			}
			TargetObjectAutoStartSearch = settings.AutoStartSearch;
		}

		/// <summary>
		/// Loads default conainer dn, container selection LdapFilter and base containers from settings for current modification session.
		/// </summary>
		/// <param name="settings">Settings needed to make target selection.</param>
		private void LoadActionTargetContainerSettings(WebInterfaceContainerSelectionSettings settings)
		{
			// Inverse of SaveActionTargetContainerSettings; since the save blanks the root DN when
			// alwaysUseDefaultContainer is set, such an action loads with the subtree restriction
			// off.
			if (string.IsNullOrEmpty(settings.RootContainerDN))
			{
				allowSelectingOnlySubtree = false;
				rootContainerDn = string.Empty;
			}
			else
			{
				allowSelectingOnlySubtree = true;
				rootContainerDn = settings.RootContainerDN;
			}
			// Stored as a positive flag and kept in the wizard as its negation.
			disallowSelectingRootContainer = !settings.CanRootContainerBeSelected;
			if (string.IsNullOrEmpty(settings.DefaultContainerDn))
			{
				selectDefaultTargetContainer = false;
				targetContainerDn = string.Empty;
			}
			else
			{
				selectDefaultTargetContainer = true;
				targetContainerDn = settings.DefaultContainerDn;
			}
			// Force and OU-only are stored as plain flags and loaded as they are.
			alwaysUseDefaultContainer = settings.ForceUseDefaultContainer;
			allowSelectingOUsOnly = settings.SelectOrganizationalUnitsOnly;
			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				selectContainerMatchingFilterOnly = false;
				targetContainerSelectionFilter = string.Empty;
			}
			else
			{
				selectContainerMatchingFilterOnly = true;
				targetContainerSelectionFilter = settings.LdapFilter;
			}
			TargetContainerAutoStartSearch = settings.AutoStartSearch;
		}

		private void LoadActionGroupSelectionSettings(WebInterfaceGroupSelectionInfoSettings settings)
		{
			// Only ForceUseSpecifiedGroup turns the forced group on; any other stored mode,
			// SelectSelf included, loads as user selection with an empty group DN.
			if (settings.SelectionType == GroupSelectionType.ForceUseSpecifiedGroup)
			{
				alwaysModifySpecifiedGroup = true;
				ForcedSelectedGroupDn = settings.ForcedSelectedGroupDn;
			}
			else
			{
				alwaysModifySpecifiedGroup = false;
				ForcedSelectedGroupDn = string.Empty;
			}
			allowGroupMultipleSelection = settings.AllowMultipleSelection;
			if (string.IsNullOrEmpty(settings.BaseContainerDN))
			{
				allowSelectingGroupsUnderSpecificObjectOnly = false;
				targetGroupBaseContainerDn = string.Empty;
			}
			else
			{
				allowSelectingGroupsUnderSpecificObjectOnly = true;
				targetGroupBaseContainerDn = settings.BaseContainerDN;
			}
			// A scope or a type other than None switches the type restriction on, and both values
			// are kept, for example a scope with type None.
			if (settings.GroupScope != SearchGroupScopes.None || settings.GroupType != SearchGroupTypes.None)
			{
				allowSelectingGroupsOfSpecificTypesOnly = true;
				allowedGroupScopes = settings.GroupScope;
				allowedGroupTypes = settings.GroupType;
			}
			else
			{
				allowSelectingGroupsOfSpecificTypesOnly = false;
				allowedGroupScopes = SearchGroupScopes.None;
				allowedGroupTypes = SearchGroupTypes.None;
			}
			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				allowSelectingGroupsMatchingFilterOnly = false;
				targetGroupSelectionFilter = string.Empty;
			}
			else
			{
				allowSelectingGroupsMatchingFilterOnly = true;
				targetGroupSelectionFilter = settings.LdapFilter;
			}
			TargetGroupAutoStartSearch = settings.AutoStartSearch;
		}

		/// <summary>
		/// Loads custom form view settings from settings for current wizard session.
		/// Defines if custom form view should be used.
		/// </summary>
		/// <param name="useCustomFormArg">Indicator of whether to use a custom form view or not.</param>
		/// <param name="customFormArg">Custom form view settings itself.</param>
		private void LoadActionCustomFormViewSettings(bool useCustomFormArg, WebInterfaceObjectFormViewSettings customFormArg)
		{
			// The default form is looked up first, for the current ActionType and
			// ActionObjectType.
			WebInterfaceObjectFormViewSettings settings = LoadDefaultForm();
			// Three cases: a stored custom form is copied in and Save is called on the wizard
			// copy; without one but with a default, the default is copied in; with neither, the
			// custom form is switched on and the wizard copy is left as it was.
			if (useCustomFormArg)
			{
				this.UseCustomForm = true;
				customFormArg.CopyTo(this.CustomFormSettings);
                this.CustomFormSettings.Save();
			}
			else if (settings != null)
			{
				this.UseCustomForm = false;
				settings.CopyTo(this.CustomFormSettings);
			}
			else
			{
				this.UseCustomForm = true;
			}
			// The default's configuration object is recorded whenever a default exists, even when
			// the stored custom form is used.
			if (settings != null)
			{
				this.CustomFormSettings.DefaultConfigurationObject = settings.ConfigurationObject;
			}
			this.defaultFormAvailable = settings != null;
		}

		/// <summary>
		/// Loads custom details view settings from settings for current wizard session.
		/// Defines if custom details view should be used.
		/// </summary>
		/// <param name="useCustomDetailsView">Indicator of whether to use a custom details view or not.</param>
		/// <param name="customDetailsView">Custom details view settings itself.</param>
		private void LoadActionCustomDetailsViewSettings(bool useCustomDetailsView, WebInterfaceObjectDetailsViewSettings customDetailsView)
		{
			// Same three-way rule as LoadActionCustomFormViewSettings, for the ViewObjects details
			// view.
			WebInterfaceObjectDetailsViewSettings settings = LoadDefaultDetailsView();
			if (useCustomDetailsView)
			{
				this.UseCustomDetailsView = true;
				customDetailsView.CopyTo(this.CustomDetailsViewSettings);
				this.CustomDetailsViewSettings.Save();
			}
			else if (settings != null)
			{
				this.UseCustomDetailsView = false;
				settings.CopyTo(this.CustomDetailsViewSettings);
			}
			else
			{
				this.UseCustomDetailsView = true;
			}
			if (settings != null)
			{
				this.CustomDetailsViewSettings.DefaultConfigurationObject = settings.ConfigurationObject;
			}
			this.defaultDetailsViewAvailable = settings != null;
		}

		/// <summary>
		/// Loads collection of predefined fields and their values.
		/// </summary>
		/// <param name="fieldMap">Predefined field name/value collection.</param>
		private void LoadActionPredefinedFields(IDictionary<string, string> fieldMap)
		{
			// Clears and refills the wizard's dictionary in place; the indexer overwrites on a
			// repeated key.
			predefinedFields.Clear();
			foreach (var kv in fieldMap)
				predefinedFields[kv.Key] = kv.Value;
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Adds pages to wizard, sets default or modified values to controls.
		/// </summary>
		private void homePageActionWizard_Load(object sender, EventArgs e)
		{
			// Starts the O365 license cache for the service before any page is shown.
			O365LicenseResolver.TryInitCache(AdmService);
			if (Mode == WizardMode.Add)
			{
				// A null schema means the service gave no schema; the user is warned but the
				// wizard still opens with defaults.
				if (AdmService.GetSchemaOrDefault() == null)
				{
					MessageBox.Show(
						resources.GetString("serviceUnavailableWarning"),
						Caption,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1,
						MainForm.CurrentCultureMessageBoxOptions);
				}
				// Add mode resets all fields for whatever ActionType and ActionObjectType hold
				// now: CreateNew and "user" unless changed after construction.
				ResetActionSettings();
			}
			else
			{
				// Edit mode with no settings object assigned loads nothing and keeps the
				// constructor's values.
				if (actionSettings != null)
					LoadActionSettings(actionSettings);
			}
			// Pages are added last so the hosted set matches the ActionType just reset or loaded.
			AddWizardPages();
		}

		/// <summary>
		/// Checks for data modification. If data was modified when wizard is in Modify mode,
		/// we should ask user if he wants to save the data. If yes - call UpdateData to save this data.
		/// </summary>
		private void homePageActionWizard_Closing(object sender, CancelEventArgs e)
		{
			// Edit mode: the current page pushes its data into the wizard and SaveActionSettings
			// writes it into the edited object before anything is asked, so that object holds the
			// wizard's values whichever button is then chosen.
			if (Mode == WizardMode.Edit)
			{
				CurrentPage.UpdateData(true);
				SaveActionSettings();
				// The prompt appears only when the wizard was not closed with OK and the edited
				// object reports changes.
				if (DialogResult != DialogResult.OK && actionSettings.IsModified())
				{
					DialogResult dlg_result = MessageBox.Show(Strings.ConfigurationSettingsModifiedMessage, Text,
										  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
										  MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
					
					switch (dlg_result)
					{
						// Yes closes with OK only if the current page validates; otherwise closing
						// is cancelled and the wizard stays open.
						case DialogResult.Yes:
							if (!CurrentPage.ValidateData())
							{
								e.Cancel = true;
							}
							else
								DialogResult = DialogResult.OK;
							break;
						// Cancel keeps the wizard open; No closes with the existing DialogResult.
						case DialogResult.Cancel:
							e.Cancel = true;
							break;
					}
				}
			}
			else
			{
				// Add mode builds and fills a new settings object only on OK; it is null when
				// CreateActionSettings does not know the ActionType.
				if (DialogResult == DialogResult.OK)
				{
					actionSettings = CreateActionSettings();
					SaveActionSettings();
				}
			}
		}
		#endregion

		public override string GetWindowTitleText()
		{
			// Base title from WizardBase; the action selection page shows it unchanged.
			string common = base.GetWindowTitleText();
			if (CurrentPage is SelectActionPage)
				return common;
			if (HomePageActionType.ModifyExchangeProperties == ActionType)
			{
				// Exchange properties use Caption rather than the base title, followed by the
				// localized recipient type.
				return Caption + " - " + ExchangePropRecipentType.ToLocalizedString();
			}
			string existing, template;
			CustomCommandInfo custCmd;
			switch (ActionType)
			{
				case HomePageActionType.CreateNew:
					existing = ActionObjectType;
					template = resources.GetString("createObjectActionNameTemplate");
					break;
				case HomePageActionType.EditO365Properties:
					return common + " - " + resources.GetString("editOffice365PropertiesActionName");
				case HomePageActionType.ManageGroupMembership:
					return common + " - " + resources.GetString("manageGroupMembershipActionName");
				case HomePageActionType.CustomCommand:
					custCmd = GetCustomCommandInfo(CustomCommandId);
					// Without a matching command only Caption is shown.
					if (custCmd == null)
						return Caption;
					return common + " - " + custCmd.Name;
				case HomePageActionType.Modify:
					existing = ActionObjectType;
					template = resources.GetString("modifyObjectActionNameTemplate");
					break;
				case HomePageActionType.Copy:
					existing = ActionObjectType;
					template = resources.GetString("copyObjectActionNameTemplate");
					break;
				case HomePageActionType.ViewObjects:
					existing = ActionObjectType;
					template = resources.GetString("viewObjectsActionName");
					break;
				default:
					return common;
			}
			// Template actions format the object type display name into the same template the
			// default action name uses.
			string name = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(existing, AdmService.GetSchemaOrDefault());
			// A null template becomes "" so string.Format does not throw; an empty result then
			// leaves just the base title.
			string action = string.Format(CultureInfo.CurrentCulture, template ?? "", name);
			if (string.IsNullOrEmpty(action))
				return common;
			return common + " - " + action;
		}

		public string GetCustomCommandObjectType()
		{
			// Returns an empty string when CustomCommandId matches no fetched command.
			CustomCommandInfo ci = GetCustomCommandInfo(CustomCommandId);
			if (ci == null)
				return string.Empty;
			// FirstOrDefault gives null for a command with no object types, and the check below
			// leaves that null.
			string result = ci.ObjectTypes.FirstOrDefault();
			// inetOrgPerson is reported as "user", in line with how the reset of the type lists
			// treats the pair.
			if (cmp.Equals("inetOrgPerson", result))
				result = "user";
			return result;
		}

		public string[] GetValRefObjectTypes()
		{
			// Each listed action type gets a new single-element array holding "user"; None and any
			// other value get an empty array.
			switch (ActionType)
			{
				case (HomePageActionType.CreateNew):
				case (HomePageActionType.Modify):
				case (HomePageActionType.ResetPassword):
				case (HomePageActionType.ChangePassowrd):
				case (HomePageActionType.EnableAccount):
				case (HomePageActionType.DisableAccount):
				case (HomePageActionType.UnlockAccount):
				case (HomePageActionType.Move):
				case (HomePageActionType.AddToGroup):
				case (HomePageActionType.RemoveFromGroup):
				case HomePageActionType.ManageGroupMembership:
				case HomePageActionType.Delete:
				case (HomePageActionType.CreateMailbox):
				case (HomePageActionType.MoveMailbox):
				case (HomePageActionType.ModifyExchangeProperties):
				case (HomePageActionType.SendSms):
				case (HomePageActionType.CustomCommand):
				case (HomePageActionType.LinkToURL):
				case (HomePageActionType.Copy):
				case (HomePageActionType.ViewObjects):
				case (HomePageActionType.EditO365Properties):
					return new[] { "user" };
				default:
					return new string[0];
			}
		}

		#region Designer
		/// <summary>
		/// Disposes the designer components container before WizardBase's own cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the resource manager used for captions and default action texts and hooks the
		/// Load and Closing handlers that drive loading, page setup and saving.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			resources = new ComponentResourceManager(typeof(HomePageActionWizard));
			this.Name = "HomePageActionWizard";
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Load += new EventHandler(homePageActionWizard_Load);
			this.Closing += new CancelEventHandler(homePageActionWizard_Closing);
		}
		#endregion
	}
}
