/*
 * Lets a user create or edit one home-page action of a web interface configuration. The action's
 * state is kept in private fields, and every page built in InitializeComponent reads and writes it
 * through the public members. On Load, Add mode fills defaults through SetDefaultActionSettings.
 * Edit mode copies the given ActionSettings into the fields through LoadActionSettings. After
 * either, AddWizardPages registers pages chosen by action type, and
 * GetNextPageType/GetPreviousPageType route between them by action type and current page. On
 * closing, the fields are written back: into the existing settings object in Edit mode, or into a
 * new one from CreateActionSettings when Add mode ends with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal class HomePageActionWizard: Daldalio.Adaxes.WinForms.Common.Wizard.WizardBase, IHomePageActionWizard
	{
		#region Private Fields

		/// <summary>
		/// In Edit mode this must be assigned through ActionSettings before the form loads, and it
		/// is written back on closing. In Add mode the closing handler replaces it with a fresh
		/// object from CreateActionSettings when the result is OK.
		/// </summary>
		private WebInterfaceHomeActionSettings _actionSettings;
		private WebInterfaceConfigurationSettings _configurationSettings;
		/// <summary>
		/// Starts as CreateNew in the constructor. Read by navigation, page registration, defaults,
		/// loading and saving, so it decides which of the many fields below are meaningful.
		/// </summary>
		private HomePageActionType _actionType;
		private string _actionName;
		private string _actionDescription;
		private string _actionConfirmation;
		/// <summary>
		/// Each object-typed action keeps its own object type field, so switching ActionType back
		/// and forth keeps each action's choice. All four start as "user".
		/// </summary>
		private string _createActionObjectType;
		private string _modifyActionObjectType;
		private string _copyActionObjectType;
		private string _viewActionObjectType;
		private string _linkToURL;
		private bool _openInNewWindow;
		private TargetObjectSelectionType _targetSelectionType;
		private bool _allowMultipleSelection;
		private bool _allowSelectingUnderSpecificObjectsOnly;
		private string _targetObjectSelectionContainerDn;
		/// <summary>
		/// The allowed and default type lists are rebuilt together by
		/// SetDefaultActionTargetSelectionObjectTypesSettings. Loading then may replace the allowed
		/// list with the stored one.
		/// </summary>
		private List<string> _allowedObjectsTypes;
		private List<string> _defaultObjectTypes;
		private bool _allowOtherObjectTypes;
		private bool _allowSelectingObjectsMatchingFilterOnly;
		private string _targetObjectSelectionFilter;
		private bool _alwaysModifySpecifiedGroup;
		private string _forcedSelectedGroupDn;
		private bool _allowGroupMultipleSelection;
		private bool _allowSelectingGroupsUnderSpecificObjectOnly;
		private string _targetGroupBaseContainerDn;
		private bool _allowSelectingGroupsOfSpecificTypesOnly;
		private SearchGroupTypes _allowedGroupTypes;
		private SearchGroupScopes _allowedGroupScopes;
		private bool _allowSelectingGroupsMatchingFilterOnly;
		private string _targetGroupSelectionFilter;
		/// <summary>
		/// Working copy of predefined field values. It is copied wholesale to and from the
		/// PredefinedFields map of CreateNew, Modify and Copy settings.
		/// </summary>
		private Dictionary<string, string> _predefinedFields;
		private bool _allowSelectingOnlySubtree;
		private string _rootContainerDn;
		private bool _disallowSelectingRootContainer;
		private bool _selectDefaultTargetContainer;
		private string _targetContainerDn;
		private bool _allowSelectingOUsOnly;
		private bool _selectContainerMatchingFilterOnly;
		private string _targetContainerSelectionFilter;
		private bool _alwaysUseDefaultContainer;
		/// <summary>
		/// Matched against the string Id of entries in _customCommands by FindCustomCommandInfo. A
		/// value that matches no entry leaves names and type lists without command data.
		/// </summary>
		private Guid _customCommandId;
		private string _defaultText;
		private bool _forceUseDefaultText;
		/// <summary>
		/// Filled once in the constructor from the service for this configuration type, and never
		/// refreshed while the wizard is open.
		/// </summary>
		private List<CustomCommandInfo> _customCommands;
		/// <summary>
		/// May be null; the Load handler warns about this in Add mode but still continues with
		/// defaults.
		/// </summary>
		private IAdmServiceSchema _serviceSchema;
		/// <summary>
		/// Created in InitializeComponent. Caption, default names and the window title all read
		/// strings from it, so none of them may run before InitializeComponent.
		/// </summary>
		private ComponentResourceManager _resources;
		/// <summary>
		/// Both flags record whether LoadDefaultForm/LoadDefaultDetailsView found a non-empty
		/// layout for the current object type. They are exposed through IsDefaultFormAvailable and
		/// IsDefaultDetailsViewAvailable.
		/// </summary>
		private bool _defaultFormAvailable;
		private bool _defaultDetailsViewAvailable;
		private IContainer components;
		private SelectActionPage selectActionPage;
		private ActionNamePage actionNamePage;
		private TargetObjectSelectionPage targetObjectSelectionPage;
		private TargetContainerSelectionPage targetContainerSelectionPage;
		private FormCustomizationPage formCustomizationPage;
		private TargetGroupSelectionPage targetGroupSelectionPage;
		private SmsSettingsPage smsSettingsPage;
		private CopyActionObjectSelectionPage _copyActionObjectSelectionPage;
		private ViewObjectsActionNamePage _viewObjectsActionNamePage;
		private ObjectSelectionPage _objectSelectionPage;
		private ViewObjectsViewCustomizationPage _viewObjectsViewCustomizationPage;
		/// <summary>
		/// Case-insensitive ordinal comparer used for every object type and command id comparison
		/// in this class. For example, "User" equals "user".
		/// </summary>
		private readonly StringComparer _oic = StringComparer.OrdinalIgnoreCase;

		#endregion

		/// <summary>
		/// Sets up state before InitializeComponent creates the pages. Defaults such as the action
		/// name are not applied here but in the Load handler, after a caller has had the chance to
		/// set Mode, ActionType or ActionSettings.
		/// </summary>
		public HomePageActionWizard(WebInterfaceConfigurationSettings configurationSettings) : base(new Size(605, 518), true)
		{
			_configurationSettings = configurationSettings;
			// Resolved for this configuration type. The result may be null, which the Load handler
			// reports in Add mode.
			_serviceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configurationSettings.ConfigurationType);

			_allowedObjectsTypes = new List<string>();
			_defaultObjectTypes = new List<string>();
			_actionType = HomePageActionType.CreateNew;
			_createActionObjectType = "user";
			_modifyActionObjectType = "user";
			_copyActionObjectType = "user";
			_viewActionObjectType = "user";

			_predefinedFields = new Dictionary<string, string>();
			// The fetched commands are copied into a new list, so later changes in the wizard do
			// not touch the fetched sequence.
			_customCommands = new List<CustomCommandInfo>(CustomCommandInfo.FetchCustomCommands(WebInterfaceConfigurationManager.Instance.GetService(_configurationSettings.ConfigurationType)));

			// Empty working layouts for this configuration type. SetDefault*Settings and
			// LoadAction*ViewSettings fill them in place through CopyTo or Sections.Clear, so
			// these instances stay the same for the wizard's lifetime.
			this.CustomFormSettings = new WebInterfaceObjectFormViewSettings(configurationSettings.ConfigurationType);
			this.CustomDetailsViewSettings = new WebInterfaceObjectDetailsViewSettings(configurationSettings.ConfigurationType);

			// Initial selection type. SetDefaultActionSettings or a loaded action overwrites it
			// before any page shows.
			_targetSelectionType = TargetObjectSelectionType.UserSelection;

			InitializeComponent();
		}

		#region Public Properties

			/// <summary>
			/// Chooses between two resource strings by Mode. Any mode other than Add gets the edit
			/// caption.
			/// </summary>
			public override string Caption
			{
				get
				{
					if (Mode == WinForms.Common.Wizard.WizardMode.Add)
					{
						return _resources.GetString("addCaption");
					}

					return _resources.GetString("editCaption");
				}
			}

			/// <summary>
			/// Overrides the base page order for flows whose pages are not consecutive in the
			/// registered list. CreateNew jumps from the name page straight to the container page.
			/// ViewObjects and Copy follow fixed chains; for Copy that is SelectActionPage,
			/// ActionNamePage, CopyActionObjectSelectionPage, TargetContainerSelectionPage,
			/// FormCustomizationPage. From TargetObjectSelectionPage the next page depends on the
			/// action type. Every other case is left to the base class.
			/// </summary>
			public override Type GetNextPageType()
			{
				// In the Add-mode default list TargetObjectSelectionPage sits between
				// ActionNamePage and TargetContainerSelectionPage, so without this jump CreateNew
				// would show the object selection page.
				if (_actionType == HomePageActionType.CreateNew && CurrentPage is ActionNamePage)
				{
					return typeof(TargetContainerSelectionPage);
				}

				if (HomePageActionType.ViewObjects == _actionType)
				{
					if (CurrentPage is SelectActionPage)
					{
						return typeof(ViewObjectsActionNamePage);
					}

					if (CurrentPage is ViewObjectsActionNamePage)
					{
						return typeof(ObjectSelectionPage);
					}

					if (CurrentPage is ObjectSelectionPage)
					{
						return typeof(ViewObjectsViewCustomizationPage);
					}

					// Inside the ViewObjects flow, any page outside the three-page chain raises an
					// exception instead of falling back to the base order.
					throw new Exception("Unknown case. Can't find the next page.");
				}

				if (HomePageActionType.Copy == _actionType)
				{
					if (CurrentPage is SelectActionPage)
					{
						return typeof(ActionNamePage);
					}

					if (CurrentPage is ActionNamePage)
					{
						return typeof(CopyActionObjectSelectionPage);
					}

					if (CurrentPage is CopyActionObjectSelectionPage)
					{
						return typeof(TargetContainerSelectionPage);
					}

					if (CurrentPage is TargetContainerSelectionPage)
					{
						return typeof(FormCustomizationPage);
					}

					// Same rule for the Copy flow: a current page outside its chain raises an
					// exception.
					throw new Exception("Unknown case. Can't find the next page.");
				}

				// For Modify, AddToGroup, RemoveFromGroup and SendSms the page after object
				// selection is chosen here. Other action types reaching this page fall through to
				// the base order.
				if (CurrentPage is TargetObjectSelectionPage)
				{
					switch (_actionType)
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

				return base.GetNextPageType();
			}

			/// <summary>
			/// Mirror of GetNextPageType, so that Back retraces exactly the chain Next took. Any
			/// change to one method's routing needs the matching change here.
			/// </summary>
			public override Type GetPreviousPageType()
			{
				// Back from the container page for CreateNew must skip TargetObjectSelectionPage,
				// matching the forward jump.
				if ((_actionType == HomePageActionType.CreateNew) && (CurrentPage is TargetContainerSelectionPage))
				{
					return typeof(ActionNamePage);
				}

				if (HomePageActionType.ViewObjects == _actionType)
				{
					if (CurrentPage is ViewObjectsActionNamePage)
					{
						return typeof(SelectActionPage);
					}

					if (CurrentPage is ObjectSelectionPage)
					{
						return typeof(ViewObjectsActionNamePage);
					}

					if (CurrentPage is ViewObjectsViewCustomizationPage)
					{
						return typeof(ObjectSelectionPage);
					}

					throw new Exception("Unknown case. Can't find the next page.");
				}

				if (HomePageActionType.Copy == _actionType)
				{
					if (CurrentPage is ActionNamePage)
					{
						return typeof(SelectActionPage);
					}

					if (CurrentPage is CopyActionObjectSelectionPage)
					{
						return typeof(ActionNamePage);
					}

					if (CurrentPage is TargetContainerSelectionPage)
					{
						return typeof(CopyActionObjectSelectionPage);
					}

					if (CurrentPage is FormCustomizationPage)
					{
						return typeof(TargetContainerSelectionPage);
					}

					throw new Exception("Unknown case. Can't find the prev-page.");
				}

				// AddToGroup and RemoveFromGroup reach the group page from object selection, so
				// Back returns there rather than to the page registered just before it.
				if (_actionType == HomePageActionType.AddToGroup || _actionType == HomePageActionType.RemoveFromGroup)
				{
					if (CurrentPage is TargetGroupSelectionPage)
					{
						return typeof(TargetObjectSelectionPage);
					}
				}

				// Only CreateNew and Modify reach this point on the form page, because Copy was
				// handled above. CreateNew came from the container page; Modify came from object
				// selection.
				if (CurrentPage is FormCustomizationPage)
				{
					if (_actionType == HomePageActionType.CreateNew)
					{
						return typeof(TargetContainerSelectionPage);
					}

					return typeof(TargetObjectSelectionPage);
				}

				// SendSms reaches its settings page from object selection, so Back returns there.
				if (CurrentPage is SmsSettingsPage)
				{
					return typeof(TargetObjectSelectionPage);
				}

				return base.GetPreviousPageType();				
			}

			/// <summary>
			/// The caller supplies the object to edit before showing the wizard in Edit mode, and
			/// reads the result after it closes.
			/// </summary>
			public WebInterfaceHomeActionSettings ActionSettings
			{
				get
				{ 
					return _actionSettings;
				}
				set
				{ 
					_actionSettings = value;
				}
			}

			/// <summary>
			/// Delegates to the configuration passed to the constructor, so pages see the same
			/// configuration type that was used to build the schema and command list.
			/// </summary>
			public string ConfigurationType
			{
				get
				{
					return _configurationSettings.ConfigurationType;
				}
			}

			public IAdmServiceSchema Schema
			{
				get
				{
					return _serviceSchema;
				}
			}

			/// <summary>
			/// Pages switch the action through this setter.
			/// </summary>
			public HomePageActionType ActionType
			{
				get
				{
					return _actionType;
				}
				set
				{
					// Defaults are reapplied only on a real change. This resets name, description,
					// confirmation, type lists, selection type, multiple selection and both
					// layouts. Setting the same value keeps the user's edits.
					bool setDefaultSettings = (_actionType != value);

					_actionType = value;

					if (setDefaultSettings)
					{
						SetDefaultActionSettings();
					}
				}
			}

			public string ActionName
			{
				get
				{
					return _actionName;
				}
				set
				{
					_actionName = value;
				}
			}

			public string ActionDescription
			{
				get
				{
					return _actionDescription;
				}
				set
				{
					_actionDescription = value;
				}
			}

			public string ActionConfirmation
			{
				get
				{
					return _actionConfirmation;
				}
				set
				{
					_actionConfirmation = value;
				}
			}

			public string CreateActionObjectType
			{
				get
				{
					return _createActionObjectType;
				}
				set
				{
					// Defaults are reapplied only when CreateNew is the current action and the
					// type really changes, compared case-insensitively. For example, "user" to
					// "User" keeps everything. "user" to "group" during CreateNew resets name and
					// form. The same change during Modify only stores the value.
					bool setDefaultSettings = (_actionType == HomePageActionType.CreateNew) && (!_oic.Equals(_createActionObjectType, value));

					_createActionObjectType = value;

					if (setDefaultSettings)
					{
						SetDefaultActionSettings();
					}
				}
			}

			public string ModifyActionObjectType
			{
				get
				{
					return _modifyActionObjectType;
				}
				set
				{
					// Same rule for Modify: a changed type resets defaults, including the default
					// form lookup, only while Modify is the current action.
					bool setDefaultSettings = (_actionType == HomePageActionType.Modify) && (!_oic.Equals(_modifyActionObjectType, value));

					_modifyActionObjectType = value;

					if (setDefaultSettings)
					{
						SetDefaultActionSettings();
					}
				}
			}

			public string ViewActionObjectType
			{
				get
				{
					return _viewActionObjectType;
				}
				set
				{
					// Same rule for ViewObjects. A reset here reloads the default details view for
					// the new type.
					bool setDefaultSettings = (_actionType == HomePageActionType.ViewObjects) && (!_oic.Equals(_viewActionObjectType, value));

					_viewActionObjectType = value;

					if (setDefaultSettings)
					{
						SetDefaultActionSettings();
					}
				}
			}

			public string CopyActionObjectType
			{
				get
				{
					return _copyActionObjectType;
				}
				set
				{
					// Same rule for Copy. A reset also rebuilds the allowed type list, which for
					// Copy holds just this type.
					bool setDefaultSettings = (_actionType == HomePageActionType.Copy) && (!_oic.Equals(_copyActionObjectType, value));

					_copyActionObjectType = value;

					if (setDefaultSettings)
					{
						SetDefaultActionSettings();
					}
				}
			}

			public string LinkToURL
			{
				get
				{
					return _linkToURL;
				}
				set
				{
					_linkToURL = value;
				}
			}

			public bool OpenInNewWindow
			{
				get
				{
					return _openInNewWindow;
				}
				set
				{
					_openInNewWindow = value;
				}
			}

			/// <summary>
			/// Exposes the list built in the constructor; the returned list is the live one held by
			/// the wizard.
			/// </summary>
			public IList<CustomCommandInfo> CustomCommands
			{
				get
				{
					return _customCommands;
				}
			}

			public Guid CustomCommandId
			{
				get
				{
					return _customCommandId;
				}
				set
				{
					// Picking another command while CustomCommand is active reloads the name,
					// description and confirmation, and the allowed object types, from that
					// command's info.
					bool setDefaultSettings = (_actionType == HomePageActionType.CustomCommand) && (_customCommandId != value);

					_customCommandId = value;

					if (setDefaultSettings)
					{
						SetDefaultActionSettings();
					}
				}
			}

		public TargetObjectSelectionType TargetSelectionType
		{
			get
			{ 
				return _targetSelectionType;
			}
			set
			{ 
				_targetSelectionType = value;
			}
		}

		public bool AllowMultipleSelection
		{
			get
			{ 
				return _allowMultipleSelection;
			}
			set
			{ 
				_allowMultipleSelection = value;
			}
		}

		public bool AllowSelectingUnderSpecificObjectOnly
		{
			get
			{
				return _allowSelectingUnderSpecificObjectsOnly;
			}
			set
			{ 
				_allowSelectingUnderSpecificObjectsOnly = value;
			}
		}

		/// <summary>
		/// Saved only when the selection type is SpecificObjectPath; for other selection types the
		/// stored DN is reset to empty.
		/// </summary>
		public string TargetObjectSpecificDN { get; set; }

		public string TargetObjectBaseContainerDn
		{
			get
			{ 
				return _targetObjectSelectionContainerDn;
			}
			set
			{ 
				_targetObjectSelectionContainerDn = value;
			}
		}

		public string TargetObjectSelectionFilter
		{
			get
			{ 
				return _targetObjectSelectionFilter;
			}
			set
			{ 
				_targetObjectSelectionFilter = value;
			}
		}

		/// <summary>
		/// Has effect on save only together with CanSelectObjectTypes. The Move defaults turn it
		/// on, and loading sets it to whether the stored type list is non-empty.
		/// </summary>
		public bool AllowSelectingObjectsOfSpecificTypesOnly { get; set; }

		/// <summary>
		/// Returns the live list, so a page that edits it changes what is saved.
		/// SetDefaultActionTargetSelectionObjectTypesSettings clears it on every default reset.
		/// </summary>
		public List<string> AllowedObjectTypes
		{
			get
			{ 
				return _allowedObjectsTypes;
			}
		}

		public IList<string> DefaultObjectTypes
		{
			get
			{ 
				return _defaultObjectTypes;
			}
		}

		/// <summary>
		/// Read-only for pages. It is set only by
		/// SetDefaultActionTargetSelectionObjectTypesSettings, true for Move, Copy, ViewObjects and
		/// Delete.
		/// </summary>
		public bool AllowOtherObjectTypes
		{
			get
			{
				return _allowOtherObjectTypes;
			}
		}

		/// <summary>
		/// When true, SaveActionGroupSelectionSettings stores the forced group and blanks the group
		/// multiple-selection, base container, type and filter restrictions, whatever their flags
		/// say.
		/// </summary>
		public bool AlwaysModifySpecifiedGroup
		{
			get
			{ 
				return _alwaysModifySpecifiedGroup;
			}
			set
			{ 
				_alwaysModifySpecifiedGroup = value;
			}
		}

		public string ForcedSelectedGroupDn
		{
			get
			{ 
				return _forcedSelectedGroupDn;
			}
			set
			{ 
				_forcedSelectedGroupDn = value;
			}
		}

		public bool AllowGroupMultipleSelection
		{
			get
			{ 
				return _allowGroupMultipleSelection;
			}
			set
			{ 
				_allowGroupMultipleSelection = value;
			}
		}

		public bool AllowSelectingGroupsUnderSpecificObjectOnly
		{
			get
			{ 
				return _allowSelectingGroupsUnderSpecificObjectOnly;
			}
			set
			{ 
				_allowSelectingGroupsUnderSpecificObjectOnly = value;
			}
		}

		public string TargetGroupBaseContainerDn
		{
			get
			{ 
				return _targetGroupBaseContainerDn;
			}
			set
			{ 
				_targetGroupBaseContainerDn = value;
			}
		}

		public bool AllowSelectingGroupsOfSpecificTypesOnly
		{
			get
			{ 
				return _allowSelectingGroupsOfSpecificTypesOnly;
			}
			set
			{ 
				_allowSelectingGroupsOfSpecificTypesOnly = value;
			}
		}

		/// <summary>
		/// Group types and scopes are saved only when AllowSelectingGroupsOfSpecificTypesOnly is
		/// set. On load, Unknown in both is read back as that flag being off.
		/// </summary>
		public SearchGroupTypes AllowedGroupTypes
		{
			get
			{ 
				return _allowedGroupTypes;
			}
			set
			{ 
				_allowedGroupTypes = value;
			}
		}

		public SearchGroupScopes AllowedGroupScopes
		{
			get
			{ 
				return _allowedGroupScopes;
			}
			set
			{ 
				_allowedGroupScopes = value;
			}
		}

		public bool AllowSelectingGroupsMatchingFilterOnly
		{
			get
			{ 
				return _allowSelectingGroupsMatchingFilterOnly;
			}
			set
			{ 
				_allowSelectingGroupsMatchingFilterOnly = value;
			}
		}

		public string TargetGroupSelectionFilter
		{
			get
			{ 
				return _targetGroupSelectionFilter;
			}
			set
			{ 
				_targetGroupSelectionFilter = value;
			}
		}

		/// <summary>
		/// Also drives the group filter of ManageGroupMembership, whose group search is stored
		/// through the target-object fields.
		/// </summary>
		public bool AllowSelectingObjectsMatchingFilterOnly
		{
			get
			{ 
				return _allowSelectingObjectsMatchingFilterOnly;
			}
			set
			{ 
				_allowSelectingObjectsMatchingFilterOnly = value;
			}
		}

		public bool AllowSelectingOUsOnly
		{
			get
			{ 
				return _allowSelectingOUsOnly;
			}
			set
			{ 
				_allowSelectingOUsOnly = value;
			}
		}

		/// <summary>
		/// UseCustomForm and UseCustomDetailsView decide whether the working layouts are saved into
		/// the action. SetDefault*Settings and LoadAction*ViewSettings set them to true whenever no
		/// default layout exists.
		/// </summary>
		public bool UseCustomForm { get; set; }

		public WebInterfaceObjectFormViewSettings CustomFormSettings { get; set; }

		public bool UseCustomDetailsView { get; set; }

		public WebInterfaceObjectDetailsViewSettings CustomDetailsViewSettings { get; set; }

		/// <summary>
		/// Returns the live dictionary that pages fill; its whole content replaces the action's map
		/// on save.
		/// </summary>
		public IDictionary<string, string> PredefinedFields
		{
			get
			{ 
				return _predefinedFields;
			}
		}

		/// <summary>
		/// Subtree restriction for the container selection. It is saved only when
		/// AlwaysUseDefaultContainer is off, as SaveActionTargetContainerSettings shows.
		/// </summary>
		public bool AllowSelectingOnlyUnderSubtree
		{
			get
			{
				return _allowSelectingOnlySubtree;
			}
			set
			{
				_allowSelectingOnlySubtree = value;
			}
		}

		public string RootContainerDn
		{
			get
			{ 
				return _rootContainerDn;
			}
			set
			{ 
				_rootContainerDn = value;
			}
		}

		public bool DisallowSelectingRootContainer
		{
			get
			{
				return _disallowSelectingRootContainer;
			}
			set
			{ 
				_disallowSelectingRootContainer = value;
			}
		}

		public bool SelectDefaultTargetContainer
		{
			get
			{
				return _selectDefaultTargetContainer;
			}
			set
			{ 
				_selectDefaultTargetContainer = value;
			}
		}

		public string TargetContainerDn
		{
			get
			{ 
				return _targetContainerDn;
			}
			set
			{ 
				_targetContainerDn = value;
			}
		}

		/// <summary>
		/// Takes effect on save only together with SelectDefaultTargetContainer. It also suppresses
		/// the root restriction, the OU-only flag and the container filter.
		/// </summary>
		public bool AlwaysUseDefaultContainer
		{
			get
			{ 
				return _alwaysUseDefaultContainer;
			}
			set
			{ 
				_alwaysUseDefaultContainer = value;
			}
		}

		public bool SelectContainerMatchingFilterOnly
		{
			get
			{ 
				return _selectContainerMatchingFilterOnly;
			}
			set
			{ 
				_selectContainerMatchingFilterOnly = value;
			}
		}

		public string TargetContainerSelectionFilter
		{
			get
			{ 
				return _targetContainerSelectionFilter;
			}
			set
			{ 
				_targetContainerSelectionFilter = value;
			}
		}

		public string SmsDefaultText
		{
			get
			{
				return _defaultText;
			}
			set
			{
				_defaultText = value;
			}
		}

		public bool SmsForceUseDefaultText
		{
			get
			{
				return _forceUseDefaultText;
			}
			set
			{
				_forceUseDefaultText = value;
			}
		}

		/// <summary>
		/// The three AutoStartSearch flags are copied as-is into the container, group and object
		/// selection settings respectively. The object one is written only for UserSelection.
		/// </summary>
		public bool TargetContainerAutoStartSearch { get; set; }

		public bool TargetGroupAutoStartSearch { get; set; }

		public bool TargetObjectAutoStartSearch { get; set; }

		/// <summary>
		/// For Modify, Copy and ViewObjects the answer depends on the object type: only "user" or
		/// "inetOrgPerson" qualify. For example, Modify with "group" gives false. Other actions
		/// qualify unless they are in the excluded list, so ResetPassword or SendSms gives true and
		/// Delete gives false.
		/// </summary>
		public bool CanPerformOnCurrentUser()
		{
			if (HomePageActionType.Modify == _actionType)
				return _oic.Equals(_modifyActionObjectType, "user") || _oic.Equals(_modifyActionObjectType, "inetOrgPerson");
			
			if (HomePageActionType.Copy == _actionType)
				return _oic.Equals(_copyActionObjectType, "user") || _oic.Equals(_copyActionObjectType, "inetOrgPerson");

			if (HomePageActionType.ViewObjects == _actionType)
				return _oic.Equals(_viewActionObjectType, "user") || _oic.Equals(_viewActionObjectType, "inetOrgPerson");
			
			return !_actionType.In(HomePageActionType.EnableAccount, HomePageActionType.DisableAccount, HomePageActionType.UnlockAccount,
					  HomePageActionType.ManageGroupMembership, HomePageActionType.Delete, HomePageActionType.CreateMailbox);				
		}

		/// <summary>
		/// Modify, ManageGroupMembership and Copy work on one object. SetDefaultActionSettings uses
		/// this result to seed _allowMultipleSelection.
		/// </summary>
		public bool CanPerformOnMultipleObjects()
		{
			return !_actionType.In(HomePageActionType.Modify, HomePageActionType.ManageGroupMembership, HomePageActionType.Copy);
		}

		/// <summary>
		/// Gates both saving and loading of the allowed type list. For actions outside this set the
		/// list comes only from SetDefaultActionTargetSelectionObjectTypesSettings.
		/// </summary>
		public bool CanSelectObjectTypes()
		{
			return _actionType.In(HomePageActionType.EnableAccount, HomePageActionType.DisableAccount, HomePageActionType.Delete, HomePageActionType.Move,
				HomePageActionType.Copy, HomePageActionType.AddToGroup, HomePageActionType.RemoveFromGroup);
		}

		/// <summary>
		/// Reflects the last call to SetDefaultFormSettings or LoadActionCustomFormViewSettings.
		/// </summary>
		public bool IsDefaultFormAvailable()
		{
			return _defaultFormAvailable;
		}

		public bool IsDefaultDetailsViewAvailable()
		{
			return _defaultDetailsViewAvailable;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Finds the configured form layout for the current action's object type. CreateNew and
		/// Copy use the creator form, Modify the editor form, and entries with no sections are
		/// skipped. The loop does not stop at a match, so if several entries match, the last one
		/// wins. Other action types, or no match, give null.
		/// </summary>
		private WebInterfaceObjectFormViewSettings LoadDefaultForm()
		{
			WebInterfaceObjectFormViewSettings ret = null;

			IList<WebInterfaceObjectTypeSettings> objectsTypeSettings = _configurationSettings.ObjectTypesSettings.Items;
			switch (_actionType)
			{
				case HomePageActionType.CreateNew:
					foreach (WebInterfaceObjectTypeSettings objectTypeSettings in objectsTypeSettings)
					{
						if (_oic.Equals(objectTypeSettings.Name, _createActionObjectType) && objectTypeSettings.ObjectCreator.FormView.Sections.Count > 0)
						{
							ret = objectTypeSettings.ObjectCreator.FormView;
						}
					}
					return ret;
				case HomePageActionType.Modify:
					foreach (WebInterfaceObjectTypeSettings objectTypeSettings in objectsTypeSettings)
					{
						if (_oic.Equals(objectTypeSettings.Name, _modifyActionObjectType) && objectTypeSettings.ObjectEditor.FormView.Sections.Count > 0)
						{
							ret = objectTypeSettings.ObjectEditor.FormView;
						}
					}
					return ret;
				case HomePageActionType.Copy:
					foreach (WebInterfaceObjectTypeSettings objectTypeSettings in objectsTypeSettings)
					{
						if (_oic.Equals(objectTypeSettings.Name, _copyActionObjectType) && objectTypeSettings.ObjectCreator.FormView.Sections.Count > 0)
						{
							ret = objectTypeSettings.ObjectCreator.FormView;
						}
					}
					return ret;
				default:
					return null;
			}
		}

		/// <summary>
		/// Only ViewObjects has a default details view. Unlike LoadDefaultForm, this returns the
		/// first non-empty match, and null when none exists.
		/// </summary>
		private WebInterfaceObjectDetailsViewSettings LoadDefaultDetailsView()
		{
			IList<WebInterfaceObjectTypeSettings> objectsTypeSettings = _configurationSettings.ObjectTypesSettings.Items;
			switch (_actionType)
			{
				case HomePageActionType.ViewObjects:
					foreach (WebInterfaceObjectTypeSettings objectTypeSettings in objectsTypeSettings)
					{
						if (_oic.Equals(objectTypeSettings.Name, _viewActionObjectType) && objectTypeSettings.ObjectViewer.DetailsView.Sections.Count > 0)
						{
							return objectTypeSettings.ObjectViewer.DetailsView;
						}
					}
					return null;
                default:
                    return null;
			}
		}

		/// <summary>
		/// With a default layout, its content is copied into the working form and the custom flag
		/// is turned off, so the action initially follows the default. Without one, the working
		/// form is emptied and the custom flag forced on, since there is nothing to follow.
		/// </summary>
		private void SetDefaultFormSettings()
		{
			WebInterfaceObjectFormViewSettings form = LoadDefaultForm();
		
			if (form != null)
			{
				// Copies into the existing CustomFormSettings object rather than replacing it,
				// keeping the same instance referenced elsewhere.
				form.CopyTo(this.CustomFormSettings);
				this.CustomFormSettings.DefaultConfigurationObject = form.ConfigurationObject;
				_defaultFormAvailable = true;
				this.UseCustomForm = false;
			}
			else
			{
				// Cleared in place, together with the navigation links and the default reference,
				// so no layout from a previous object type survives a type change.
				this.CustomFormSettings.Sections.Clear();
				this.CustomFormSettings.DisplaySectionNavigationLinks = false;
				this.CustomFormSettings.DefaultConfigurationObject = null;
				_defaultFormAvailable = false;
				this.UseCustomForm = true;
			}
		}

		/// <summary>
		/// Same pattern as SetDefaultFormSettings for the details view. For actions other than
		/// ViewObjects the lookup gives null, so the working view is emptied and
		/// UseCustomDetailsView becomes true.
		/// </summary>
		private void SetDefaultDetailsViewSettings()
		{
			WebInterfaceObjectDetailsViewSettings form = LoadDefaultDetailsView();

			if (form != null)
			{
				form.CopyTo(this.CustomDetailsViewSettings);
				this.CustomDetailsViewSettings.DefaultConfigurationObject = form.ConfigurationObject;
				_defaultDetailsViewAvailable = true;
				this.UseCustomDetailsView = false;
			}
			else
			{
				this.CustomDetailsViewSettings.Sections.Clear();
				this.CustomDetailsViewSettings.DisplaySectionNavigationLinks = false;
				this.CustomDetailsViewSettings.DefaultConfigurationObject = null;
				_defaultDetailsViewAvailable = false;
				this.UseCustomDetailsView = true;
			}
		}

		/// <summary>
		/// Must run after the Load handler has set _actionType, because the page set depends on it.
		/// In Add mode the ViewObjects and Copy lists apply only when a caller set ActionType
		/// before showing; otherwise _actionType is still CreateNew. The default Add list registers
		/// every page and relies on the navigation overrides to skip the irrelevant ones. Edit mode
		/// registers only the pages its stored action type uses.
		/// </summary>
		private void AddWizardPages()
		{
			if (Mode == WinForms.Common.Wizard.WizardMode.Add)
			{
				switch (_actionType)
				{
					case HomePageActionType.ViewObjects:
						AddWizardPage(_viewObjectsActionNamePage);
						AddWizardPage(_objectSelectionPage);
						AddWizardPage(_viewObjectsViewCustomizationPage);
						break;

					case HomePageActionType.Copy:
						AddWizardPage(actionNamePage);
						AddWizardPage(_copyActionObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;

					default:
						AddWizardPage(selectActionPage);
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						AddWizardPage(targetGroupSelectionPage);
						AddWizardPage(_viewObjectsActionNamePage);
						AddWizardPage(_copyActionObjectSelectionPage);
						AddWizardPage(_objectSelectionPage);
						AddWizardPage(_viewObjectsViewCustomizationPage);
						AddWizardPage(smsSettingsPage);
						break;
				}
			}
			else
			{
				// An action type with no case here, such as None, registers no pages.
				switch (_actionType)
				{
					case HomePageActionType.CreateNew:
						AddWizardPage(actionNamePage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case HomePageActionType.Modify:
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case HomePageActionType.Copy:
						AddWizardPage(actionNamePage);
						AddWizardPage(_copyActionObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						AddWizardPage(formCustomizationPage);
						break;
					case HomePageActionType.ViewObjects:
						AddWizardPage(_viewObjectsActionNamePage);
						AddWizardPage(_objectSelectionPage);
						AddWizardPage(_viewObjectsViewCustomizationPage);
						break;
					case HomePageActionType.ResetPassword:
					case HomePageActionType.EnableAccount:
					case HomePageActionType.DisableAccount:
					case HomePageActionType.UnlockAccount:
					case HomePageActionType.ManageGroupMembership:
					case HomePageActionType.Delete:
					case HomePageActionType.CreateMailbox:
					case HomePageActionType.CustomCommand:
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						break;
					case HomePageActionType.ChangePassowrd:
						AddWizardPage(actionNamePage);
						break;
					case HomePageActionType.Move:
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						AddWizardPage(targetContainerSelectionPage);
						break;
					case HomePageActionType.AddToGroup:
					case HomePageActionType.RemoveFromGroup:
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						AddWizardPage(targetGroupSelectionPage);
						break;
					// LinkToURL is the only edited type whose page list includes SelectActionPage.
					case HomePageActionType.LinkToURL:
						AddWizardPage(selectActionPage);
						AddWizardPage(actionNamePage);
						break;
					case HomePageActionType.SendSms:
						AddWizardPage(actionNamePage);
						AddWizardPage(targetObjectSelectionPage);
						AddWizardPage(smsSettingsPage);
						break;
				}
			}
		}

		/// <summary>
		/// Order matters: the name step for CustomCommand and the type-list step both look up the
		/// command by _customCommandId. The layout steps run last because they read the object type
		/// chosen for the current action. Both layout steps always run; for actions with no layout,
		/// both lookups return null and leave empty custom layouts.
		/// </summary>
		private void SetDefaultActionSettings()
		{
			SetDefaultActionNameDescriptionConfirmation();
			SetDefaultActionTargetSelectionObjectTypesSettings();

			switch (_actionType)
			{
				case HomePageActionType.ChangePassowrd:
					// ChangePassowrd targets the signed-in user, so it does not offer object
					// selection. Every other type starts with UserSelection.
					_targetSelectionType = TargetObjectSelectionType.CurrentUser;
					break;

				default:
					_targetSelectionType = TargetObjectSelectionType.UserSelection;
					break;
			}

			// For example, Delete gets true and Modify gets false, following
			// CanPerformOnMultipleObjects.
			_allowMultipleSelection = CanPerformOnMultipleObjects();					
			
			SetDefaultFormSettings();
			SetDefaultDetailsViewSettings();
		}

		/// <summary>
		/// Object-typed actions build name and description by formatting a resource template with
		/// the schema display name of their object type. Fixed actions take plain resource strings.
		/// Only DisableAccount, RemoveFromGroup and Delete get a non-empty default confirmation. A
		/// type with no case, such as None, leaves the current texts unchanged.
		/// </summary>
		private void SetDefaultActionNameDescriptionConfirmation()
		{
			switch (_actionType)
			{
				case HomePageActionType.CreateNew:
					{
						string objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(_createActionObjectType, _serviceSchema);

						_actionName = string.Format(CultureInfo.CurrentCulture,
													_resources.GetString("createObjectActionNameTemplate"),
													objectTypeDisplayName);

						_actionDescription = string.Format(CultureInfo.CurrentCulture, 
														   _resources.GetString("createObjectActionDescriptionTemplate"),
														   objectTypeDisplayName);

						_actionConfirmation = string.Empty;
						break;
					}

				case HomePageActionType.Modify:
					{
						string objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(_modifyActionObjectType, _serviceSchema);

						_actionName = string.Format(CultureInfo.CurrentCulture, 
													_resources.GetString("modifyObjectActionNameTemplate"),
													objectTypeDisplayName);

						_actionDescription = string.Format(CultureInfo.CurrentCulture,
														   _resources.GetString("modifyObjectActionDescriptionTemplate"),
														   objectTypeDisplayName);

						_actionConfirmation = string.Empty;
						break;
					}

				case HomePageActionType.Copy:
					{
						string objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(_copyActionObjectType, _serviceSchema);

						_actionName = string.Format(CultureInfo.CurrentCulture, 
													_resources.GetString("copyObjectActionNameTemplate") ?? "",
													objectTypeDisplayName);

						_actionDescription = string.Format(CultureInfo.CurrentCulture,
														   _resources.GetString("copyObjectActionDescriptionTemplate") ?? "",
														   objectTypeDisplayName);

						_actionConfirmation = string.Empty;
						break;
					}

				case HomePageActionType.ViewObjects:
					{
                        var objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(_viewActionObjectType, _serviceSchema);

                        _actionName = string.Format(CultureInfo.CurrentCulture, 
													_resources.GetString("viewObjectsActionName") ?? "",
													objectTypeDisplayName);

						_actionDescription = string.Format(CultureInfo.CurrentCulture,
														   _resources.GetString("viewObjectsActionDescription") ?? "",
														   objectTypeDisplayName);

						_actionConfirmation = string.Empty;
						break;
					}

				case HomePageActionType.ResetPassword:
					_actionName = _resources.GetString("resetPasswordActionName");
					_actionDescription = _resources.GetString("resetPasswordActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.ChangePassowrd:
					_actionName = _resources.GetString("changePassowrdActionName");
					_actionDescription = _resources.GetString("changePassowrdActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.EnableAccount:
					_actionName = _resources.GetString("enableAccountActionName");
					_actionDescription = _resources.GetString("enableAccountActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.DisableAccount:
					_actionName = _resources.GetString("disableAccountActionName");
					_actionDescription = _resources.GetString("disableAccountActionDescription");
					_actionConfirmation = _resources.GetString("disableAccountConfirmation");
					break;

				case HomePageActionType.UnlockAccount:
					_actionName = _resources.GetString("unlockAccountActionName");
					_actionDescription = _resources.GetString("unlockAccountActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.Move:
					_actionName = _resources.GetString("moveActionName");
					_actionDescription = _resources.GetString("moveActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.AddToGroup:
					_actionName = _resources.GetString("addToGroupActionName");
					_actionDescription = _resources.GetString("addToGroupActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.RemoveFromGroup:
					_actionName = _resources.GetString("removeFromGroupActionName");
					_actionDescription = _resources.GetString("removeFromGroupActionDescription");
					_actionConfirmation = _resources.GetString("removeFromGroupActionConfirmation");
					break;

				case HomePageActionType.ManageGroupMembership:
					_actionName = _resources.GetString("manageGroupMembershipActionName");
					_actionDescription = _resources.GetString("manageGroupMembershipActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.Delete:
					_actionName = _resources.GetString("deleteActionName");
					_actionDescription = _resources.GetString("deleteActionDescription");
					_actionConfirmation = _resources.GetString("deleteActionConfirmation");
					break;

				case HomePageActionType.CreateMailbox:
					_actionName = _resources.GetString("createMailboxActionName");
					_actionDescription = _resources.GetString("createMailboxActionDescription");
					_actionConfirmation = string.Empty;
					break;

				case HomePageActionType.SendSms:
					_actionName = _resources.GetString("sendSmsActionName");
					_actionDescription = _resources.GetString("sendSmsActionDescription");
					_actionConfirmation = string.Empty;
					break;
				
				case HomePageActionType.CustomCommand:
					// Texts come from the selected command. If the id matches no command, the
					// previous texts stay.
					SetCustomCommandActionNameDescriptionAndConfirmation();
					break;

				case HomePageActionType.LinkToURL:
					_actionName = string.Empty;
					_actionDescription = string.Empty;
					_actionConfirmation = string.Empty;
					break;
			}
		}

		private void SetCustomCommandActionNameDescriptionAndConfirmation()
		{
			CustomCommandInfo info = FindCustomCommandInfo(_customCommandId);

			if (info == null)
			{
				return;
			}

			_actionName = info.Name;
			ActionDescription = info.Description;
			_actionConfirmation = info.Confirmation;
		}

		/// <summary>
		/// The Guid is formatted as hyphenated hex digits, and the comparison ignores case, so an
		/// upper-case Id still matches. The first matching command is returned, or null when none
		/// matches.
		/// </summary>
		private CustomCommandInfo FindCustomCommandInfo(Guid id)
		{
			string guidString = id.ToString("D");

			return _customCommands.FirstOrDefault(info => _oic.Equals(guidString, info.Id));
		}

		/// <summary>
		/// Both lists are cleared and the flag reset on every call, so the result depends only on
		/// the current action type and, for CustomCommand, on the selected command. The default
		/// list is a wider type set, while the allowed list is the preselected subset. For example,
		/// AddToGroup defaults to computer, contact, group and user but allows only user at first.
		/// </summary>
		private void SetDefaultActionTargetSelectionObjectTypesSettings()
		{
			_allowedObjectsTypes.Clear();
			_defaultObjectTypes.Clear();
			_allowOtherObjectTypes = false;

			switch (_actionType)
			{
				case HomePageActionType.Modify:
					_allowedObjectsTypes.Add(_modifyActionObjectType);
					break;

				case HomePageActionType.Copy:
					_allowedObjectsTypes.Add(_copyActionObjectType);
					break;

				case HomePageActionType.CustomCommand:
					CustomCommandInfo info = FindCustomCommandInfo(_customCommandId);
					if (info != null)
					{
						_allowedObjectsTypes.AddRange(info.ObjectTypes);

						// When a command lists both person types, inetOrgPerson is dropped. For
						// example, [user, inetOrgPerson, group] becomes [user, group];
						// [inetOrgPerson] alone is kept.
						if (_allowedObjectsTypes.IndexOf("inetOrgPerson") != -1 && _allowedObjectsTypes.IndexOf("user") != -1)
						{
							_allowedObjectsTypes.Remove("inetOrgPerson");
						}
					}
					break;

				case HomePageActionType.EnableAccount:
				case HomePageActionType.DisableAccount:
					_defaultObjectTypes.Add("computer");
					_defaultObjectTypes.Add("user");
					_allowedObjectsTypes.Add("user");
					break;

				case HomePageActionType.ResetPassword:
				case HomePageActionType.UnlockAccount:
				case HomePageActionType.CreateMailbox:
					_allowedObjectsTypes.Add("user");
					break;

				case HomePageActionType.SendSms:
					_allowedObjectsTypes.Add("user");
					_allowedObjectsTypes.Add("contact");
					break;

				case HomePageActionType.Move:
					// Move is the only case that turns the type restriction on here. The other
					// cases leave AllowSelectingObjectsOfSpecificTypesOnly as it was.
					AllowSelectingObjectsOfSpecificTypesOnly = true;
					_defaultObjectTypes.Add("computer");
					_defaultObjectTypes.Add("contact");
					_defaultObjectTypes.Add("container");
					_defaultObjectTypes.Add("group");
					_defaultObjectTypes.Add("user");
					_defaultObjectTypes.Add("organizationalUnit");
					_allowedObjectsTypes.Add("computer");
					_allowedObjectsTypes.Add("contact");
					_allowedObjectsTypes.Add("group");
					_allowedObjectsTypes.Add("user");
					break;

				case HomePageActionType.Delete:
					_defaultObjectTypes.Add("computer");
					_defaultObjectTypes.Add("contact");
					_defaultObjectTypes.Add("container");
					_defaultObjectTypes.Add("group");
					_defaultObjectTypes.Add("user");
					_defaultObjectTypes.Add("organizationalUnit");
					_allowedObjectsTypes.Add("computer");
					_allowedObjectsTypes.Add("contact");
					_allowedObjectsTypes.Add("group");
					_allowedObjectsTypes.Add("user");
					break;

				case HomePageActionType.AddToGroup:
				case HomePageActionType.RemoveFromGroup:
					_defaultObjectTypes.Add("computer");
					_defaultObjectTypes.Add("contact");
					_defaultObjectTypes.Add("group");
					_defaultObjectTypes.Add("user");
					_allowedObjectsTypes.Add("user");
					break;

				case HomePageActionType.ManageGroupMembership:
					_allowedObjectsTypes.Add("group");
					break;
			}

			// These four actions accept object types beyond the listed ones. The flag was reset to
			// false at the top for all others.
			if (_actionType.In(HomePageActionType.Move, HomePageActionType.Copy, HomePageActionType.ViewObjects, HomePageActionType.Delete))
			{
				_allowOtherObjectTypes = true;
			}
		}

		/// <summary>
		/// Maps each action type to the concrete settings class that SaveActionSettings later casts
		/// to. For None it returns null.
		/// </summary>
		private WebInterfaceHomeActionSettings CreateActionSettings()
		{
			switch (_actionType)
			{
				case HomePageActionType.CreateNew:
					return new WebInterfaceCreateObjectHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.Modify:
					return new WebInterfaceModifyObjectHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.Copy:
					return new WebInterfaceCopyObjectHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.ResetPassword:
					return new WebInterfaceResetPasswordHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.ChangePassowrd:
					return new WebInterfaceChangePasswordHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.EnableAccount:
					return new WebInterfaceEnableAccountHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.DisableAccount:
					return new WebInterfaceDisableAccountHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.UnlockAccount:
					return new WebInterfaceUnlockAccountHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.Move:
					return new WebInterfaceMoveObjectHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.AddToGroup:
					return new WebInterfaceAddGroupMemberHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.RemoveFromGroup:
					return new WebInterfaceRemoveGroupMemberHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.ManageGroupMembership:
					return new WebInterfaceManageGroupMembershipHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.Delete:
					return new WebInterfaceDeleteObjectHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.CreateMailbox:
					return new WebInterfaceCreateMailboxHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.ViewObjects:
					return new WebInterfaceViewObjectsHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.SendSms:
					return new WebInterfaceSendSmsHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.CustomCommand:
					return new WebInterfaceCustomCommandHomeActionSettings(_configurationSettings.ConfigurationType);

				case HomePageActionType.LinkToURL:
					return new WebInterfaceExternalLinkHomeActionSettings(_configurationSettings.ConfigurationType);
			}

			return null;
		}

		/// <summary>
		/// Each cast requires _actionSettings to be of the class CreateActionSettings pairs with
		/// _actionType; any other class throws InvalidCastException. In Edit mode the pairing holds
		/// because _actionType came from GetActionType on this object. None saves nothing.
		/// </summary>
		private void SaveActionSettings()
		{
			switch (_actionType)
			{
				case HomePageActionType.CreateNew:
					SaveCreateObjectActionSettings((WebInterfaceCreateObjectHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.Modify:
					SaveModifyObjectActionSettings((WebInterfaceModifyObjectHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.Copy:
					SaveCopyObjectActionSettings((WebInterfaceCopyObjectHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.ViewObjects:
					SaveViewObjectsActionSettings((WebInterfaceViewObjectsHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.ResetPassword:
				case HomePageActionType.ChangePassowrd:
				case HomePageActionType.EnableAccount:
				case HomePageActionType.DisableAccount:
				case HomePageActionType.UnlockAccount:
				case HomePageActionType.Delete:
				case HomePageActionType.CreateMailbox:
					SaveTargetObjectActionSettings((WebInterfaceTargetObjectHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.CustomCommand:
					SaveCustomCommandActionSettings((WebInterfaceCustomCommandHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.Move:
					SaveMoveObjectActionSettings((WebInterfaceMoveObjectHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.AddToGroup:
				case HomePageActionType.RemoveFromGroup:
					// AddToGroup and RemoveFromGroup share one save path, so both settings classes
					// must be usable as WebInterfaceChangeGroupMemberHomeActionSettings.
					SaveChangeGroupMembershipActionSettings((WebInterfaceChangeGroupMemberHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.ManageGroupMembership:
					SaveManageGroupMembershipActionSettings((WebInterfaceManageGroupMembershipHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.SendSms:
					SaveSendSmsActionSettings((WebInterfaceSendSmsHomeActionSettings)_actionSettings);
					break;

				case HomePageActionType.LinkToURL:
					SaveExternalLinkActionSettings((WebInterfaceExternalLinkHomeActionSettings)_actionSettings);
					break;
			}
		}

		/// <summary>
		/// CreateNew has no target object, so instead of the object selection it saves a parent
		/// container selection, the form layout and the predefined fields.
		/// </summary>
		private void SaveCreateObjectActionSettings(WebInterfaceCreateObjectHomeActionSettings action)
		{
			SaveActionNameSettings(action);

			action.ObjectType = _createActionObjectType;

			SaveActionTargetContainerSettings(action.ParentContainerSelectionInfoSettings);

			SaveActionCustomFormViewSettings(action.CustomFormView);
			action.UseCustomFormView = UseCustomForm;
			SaveActionPredefinedFields(action.PredefinedFields);
		}

		private void SaveModifyObjectActionSettings(WebInterfaceModifyObjectHomeActionSettings action)
		{
			// Writes name, description, confirmation and the object selection first, then the
			// Modify-specific object type, form and predefined fields.
			SaveTargetObjectActionSettings(action);

			action.ObjectType = _modifyActionObjectType;

			SaveActionCustomFormViewSettings(action.CustomFormView);
			action.UseCustomFormView = UseCustomForm;
			SaveActionPredefinedFields(action.PredefinedFields);
		}

		private void SaveMoveObjectActionSettings(WebInterfaceMoveObjectHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			SaveActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
		}

		private void SaveCopyObjectActionSettings(WebInterfaceCopyObjectHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);

			action.ObjectType = _copyActionObjectType;

			SaveActionCustomFormViewSettings(action.CustomFormView);
			action.UseCustomFormView = UseCustomForm;
			SaveActionPredefinedFields(action.PredefinedFields);

			SaveActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
		}

		/// <summary>
		/// The object type and the selection are saved alongside a details view instead of a form.
		/// </summary>
		private void SaveViewObjectsActionSettings(WebInterfaceViewObjectsHomeActionSettings action)
		{
			SaveActionNameSettings(action);

			action.ObjectType = _viewActionObjectType;

			SaveTargetObjectActionSettings(action);

			SaveActionCustomDetailsViewSettings(action.CustomDetailsView);
			action.UseCustomDetailsView = UseCustomDetailsView;
		}

		private void SaveChangeGroupMembershipActionSettings(WebInterfaceChangeGroupMemberHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			SaveActionGroupSelectionSettings(action.GroupSelectionInfoSettings);
		}

		/// <summary>
		/// This action has no target object section. Its group search is stored from the
		/// object-selection fields, the filter and base container, and the inverse mapping is in
		/// LoadManageGroupMembershipActionSettings. An unchecked flag stores an empty string, which
		/// the loader reads back as off.
		/// </summary>
		private void SaveManageGroupMembershipActionSettings(WebInterfaceManageGroupMembershipHomeActionSettings action)
		{
			SaveActionNameSettings(action);

			if (_allowSelectingObjectsMatchingFilterOnly)
			{
				action.GroupSelectionInfoSettings.LdapFilter = _targetObjectSelectionFilter;
			}
			else
			{
				action.GroupSelectionInfoSettings.LdapFilter = string.Empty;
			}

			if (_allowSelectingUnderSpecificObjectsOnly)
			{
				action.GroupSelectionInfoSettings.BaseContainerDN = _targetObjectSelectionContainerDn;
			} 
			else
			{
				action.GroupSelectionInfoSettings.BaseContainerDN = string.Empty;
			}

			action.GroupSelectionInfoSettings.AutoStartSearch = TargetObjectAutoStartSearch;
		}

		private void SaveSendSmsActionSettings(WebInterfaceSendSmsHomeActionSettings action)
		{
			SaveTargetObjectActionSettings(action);
			action.DefaultText = _defaultText;
			action.ForceUseDefaultText = _forceUseDefaultText;
		}

		private void SaveExternalLinkActionSettings(WebInterfaceExternalLinkHomeActionSettings action)
		{
			SaveActionNameSettings(action);
			action.ExternalUrl = _linkToURL;
			action.OpenInNewWindow = _openInNewWindow;
		}

		private void SaveCustomCommandActionSettings(WebInterfaceCustomCommandHomeActionSettings settings)
		{
			SaveTargetObjectActionSettings(settings);
			settings.CustomCommandId = _customCommandId;
		}

		private void SaveActionNameSettings(WebInterfaceHomeActionSettings action)
		{
			action.Name = _actionName;
			action.Description = _actionDescription;
			action.Confirmation = _actionConfirmation;
		}

		/// <summary>
		/// A custom layout is copied over the stored one. For a non-custom layout, the stored one
		/// is left as it was unless the working copy reports modifications.
		/// </summary>
		private void SaveActionCustomFormViewSettings(WebInterfaceObjectFormViewSettings settings)
		{
			if (this.UseCustomForm)
			{
				this.CustomFormSettings.CopyTo(settings);
			}
			else
			{
				//avoiding saving form view layout settings
				if (this.CustomFormSettings.IsModified())
				{
					settings.Sections.Clear();
					settings.DisplaySectionNavigationLinks = false;
				}
			}
		}

		private void SaveActionCustomDetailsViewSettings(WebInterfaceObjectDetailsViewSettings settings)
		{
			if (this.UseCustomDetailsView)
			{
				this.CustomDetailsViewSettings.CopyTo(settings);
			}
			else
			{
				//avoiding saving form view layout settings
				if (this.CustomDetailsViewSettings.IsModified())
				{
					settings.Sections.Clear();
					settings.DisplaySectionNavigationLinks = false;
				}
			}
		}
        
        /// <summary>
        /// Replaces the stored map rather than merging, so fields removed in the wizard disappear
        /// from the action. An empty working map empties it.
        /// </summary>
        private void SaveActionPredefinedFields(IDictionary<string, string> fieldMap)
        {
            fieldMap.Clear();
            foreach(var pair in _predefinedFields)
            {
                fieldMap[pair.Key] = pair.Value;
            }
        }

		/// <summary>
		/// The subtree root is stored only if the restriction is on and the default container is
		/// not forced. CanRootContainerBeSelected is false only when the subtree restriction is on,
		/// the default is not forced, and root selection is disallowed. For example, with
		/// AlwaysUseDefaultContainer on but no default container chosen, ForceUseDefaultContainer
		/// ends false, the root DN empty and the root selectable.
		/// </summary>
		private void SaveActionTargetContainerSettings(WebInterfaceContainerSelectionSettings settings)
		{
			if (_allowSelectingOnlySubtree && (!_alwaysUseDefaultContainer))
			{
				settings.RootContainerDN = _rootContainerDn;
			} 
			else 
			{
				settings.RootContainerDN = string.Empty;
			}

			settings.CanRootContainerBeSelected = (!_allowSelectingOnlySubtree) ||			
									_alwaysUseDefaultContainer ||
									(!_disallowSelectingRootContainer);
									
			if (_selectDefaultTargetContainer)
			{
				settings.DefaultContainerDn = _targetContainerDn;
			} 
			else 
			{
				settings.DefaultContainerDn = string.Empty;
			}

			// Forcing needs both flags, so a forced container always has a stored default DN
			// chosen.
			settings.ForceUseDefaultContainer = _alwaysUseDefaultContainer && _selectDefaultTargetContainer;

			// OU-only and the filter below are dropped when the container is forced, since the
			// user picks nothing.
			settings.SelectOrganizationalUnitsOnly = _allowSelectingOUsOnly && (!settings.ForceUseDefaultContainer);

			if (_selectContainerMatchingFilterOnly && (!settings.ForceUseDefaultContainer))
			{
				settings.LdapFilter = _targetContainerSelectionFilter;
			}
			else
			{
				settings.LdapFilter = string.Empty;
			}

			settings.AutoStartSearch = TargetContainerAutoStartSearch;
		}

		private void SaveTargetObjectActionSettings(WebInterfaceTargetObjectHomeActionSettings action)
		{
			SaveActionNameSettings(action);
			SaveActionTargetObjectSelectionSettings(action.TargetObjectSelectionSettings);
		}

		/// <summary>
		/// All fields are first reset to neutral values, so switching the selection type never
		/// leaves data from an earlier choice. SpecificObjectPath then stores just the DN.
		/// CurrentUser and any other value stop with the neutral values. Only UserSelection
		/// continues to the restrictions and AutoStartSearch.
		/// </summary>
		private void SaveActionTargetObjectSelectionSettings(WebInterfaceTargetObjectSelectionInfoSettings settings)
		{
            settings.SelectionType = _targetSelectionType;
			settings.SelectSpecificObjectDN = string.Empty;
			settings.AllowMultipleSelection = false;
			settings.BaseContainerDn = string.Empty;
			settings.AllowedObjectTypes.Clear();
			settings.LdapFilter = string.Empty;

			switch (settings.SelectionType)
			{
				case TargetObjectSelectionType.SpecificObjectPath:
					settings.SelectSpecificObjectDN = TargetObjectSpecificDN;
					return;

				case TargetObjectSelectionType.CurrentUser:
					return;

				case TargetObjectSelectionType.UserSelection:
					break;

				default:
					return;
			}

			settings.AllowMultipleSelection = _allowMultipleSelection;

			if (_allowSelectingUnderSpecificObjectsOnly)
			{
				settings.BaseContainerDn = _targetObjectSelectionContainerDn;
			}

			// Types are stored only for actions where CanSelectObjectTypes is true; otherwise the
			// cleared list stays empty.
			if (AllowSelectingObjectsOfSpecificTypesOnly && CanSelectObjectTypes())
			{
				settings.AllowedObjectTypes.AddRange(_allowedObjectsTypes);
			}

			if (_allowSelectingObjectsMatchingFilterOnly)
			{
				settings.LdapFilter = _targetObjectSelectionFilter;
			}

			settings.AutoStartSearch = TargetObjectAutoStartSearch;
		}

		/// <summary>
		/// A forced group takes precedence: with AlwaysModifySpecifiedGroup on, every other
		/// restriction is stored blank or Unknown. Each restriction otherwise needs its own flag,
		/// and an unset one is stored empty, which LoadActionGroupSelectionSettings reads back as
		/// off.
		/// </summary>
		private void SaveActionGroupSelectionSettings(WebInterfaceGroupSelectionInfoSettings settings)
		{
			if (_alwaysModifySpecifiedGroup)
			{
				settings.SelectionType = GroupSelectionType.SpecificGroup;
				settings.ForcedSelectedGroupDn = _forcedSelectedGroupDn;
			} 
			else
			{
				settings.SelectionType = GroupSelectionType.ByCurrentAction;
				settings.ForcedSelectedGroupDn = string.Empty;
			}

			settings.AllowMultipleSelection = _allowGroupMultipleSelection && (!_alwaysModifySpecifiedGroup);

			if (_allowSelectingGroupsUnderSpecificObjectOnly && (!_alwaysModifySpecifiedGroup))
			{
				settings.BaseContainerDN = _targetGroupBaseContainerDn;
			}
			else
			{
				settings.BaseContainerDN = string.Empty;
			}

			if (_allowSelectingGroupsOfSpecificTypesOnly && (!_alwaysModifySpecifiedGroup))
			{
				settings.GroupScope = _allowedGroupScopes;
				settings.GroupType = _allowedGroupTypes;
			}
			else
			{
				settings.GroupScope = SearchGroupScopes.Unknown;
				settings.GroupType = SearchGroupTypes.Unknown;
			}

			if (_allowSelectingGroupsMatchingFilterOnly && (!_alwaysModifySpecifiedGroup))
			{
				settings.LdapFilter = _targetGroupSelectionFilter;
			}
			else
			{
				settings.LdapFilter = string.Empty;
			}
			
			settings.AutoStartSearch = TargetGroupAutoStartSearch;
		}

		/// <summary>
		/// The type is assigned to the field, not through ActionType, so no defaults overwrite the
		/// values about to be loaded. GetActionType's None falls to the default branch, which loads
		/// only name, description and confirmation.
		/// </summary>
		private void LoadActionSettings(WebInterfaceHomeActionSettings action)
		{
			_actionType = GetActionType(action);
			switch (_actionType)
			{
				case HomePageActionType.CreateNew:
					LoadCreateObjectActionSettings((WebInterfaceCreateObjectHomeActionSettings)action);
					break;

				case HomePageActionType.Modify:
					LoadModifyObjectActionSettings((WebInterfaceModifyObjectHomeActionSettings)action);
					break;

				case HomePageActionType.ResetPassword:
				case HomePageActionType.ChangePassowrd:
				case HomePageActionType.EnableAccount:
				case HomePageActionType.DisableAccount:
				case HomePageActionType.UnlockAccount:
				case HomePageActionType.Delete:
				case HomePageActionType.CreateMailbox:
					LoadTargetObjectActionSettings((WebInterfaceTargetObjectHomeActionSettings)action);
					break;
				
				case HomePageActionType.Move:
					LoadMoveObjectActionSettings((WebInterfaceMoveObjectHomeActionSettings)action);
					break;

				case HomePageActionType.Copy:
					LoadCopyObjectActionSettings((WebInterfaceCopyObjectHomeActionSettings)action);
					break;

				case HomePageActionType.ViewObjects:
					LoadViewObjectsActionSettings((WebInterfaceViewObjectsHomeActionSettings)action);
					break;

				case HomePageActionType.AddToGroup:
				case HomePageActionType.RemoveFromGroup:
					LoadChangeGroupMembershipActionSettings((WebInterfaceChangeGroupMemberHomeActionSettings)action);
					break;

				case HomePageActionType.ManageGroupMembership:
					LoadManageGroupMembershipActionSettings((WebInterfaceManageGroupMembershipHomeActionSettings)action);
					break;

				case HomePageActionType.CustomCommand:
					LoadCustomCommandActionSettings((WebInterfaceCustomCommandHomeActionSettings)action);
					break;

				case HomePageActionType.LinkToURL:
					LoadExternalLinkActionSettings((WebInterfaceExternalLinkHomeActionSettings)action);
					break;

				case HomePageActionType.SendSms:
					LoadSendSmsActionSettings((WebInterfaceSendSmsHomeActionSettings)action);
					break;

				default:
					LoadActionNameSettings(action);
					break;
			}
		}

		/// <summary>
		/// The checks run in a fixed order and the first matching class wins. A settings object of
		/// any other class gives None.
		/// </summary>
		private static HomePageActionType GetActionType(WebInterfaceHomeActionSettings action)
		{
			if (action is WebInterfaceCreateObjectHomeActionSettings)
			{
				return HomePageActionType.CreateNew;
			}

			if (action is WebInterfaceModifyObjectHomeActionSettings)
			{
				return HomePageActionType.Modify;
			}

			if (action is WebInterfaceCopyObjectHomeActionSettings)
			{
				return HomePageActionType.Copy;
			}

			if (action is WebInterfaceViewObjectsHomeActionSettings)
			{
				return HomePageActionType.ViewObjects;
			}

			if (action is WebInterfaceResetPasswordHomeActionSettings)
			{
				return HomePageActionType.ResetPassword;
			}

			if (action is WebInterfaceChangePasswordHomeActionSettings)
			{
				return HomePageActionType.ChangePassowrd;
			}

			if (action is WebInterfaceEnableAccountHomeActionSettings)
			{
				return HomePageActionType.EnableAccount;
			}

			if (action is WebInterfaceDisableAccountHomeActionSettings)
			{
				return HomePageActionType.DisableAccount;
			}

			if (action is WebInterfaceUnlockAccountHomeActionSettings)
			{
				return HomePageActionType.UnlockAccount;
			}

			if (action is WebInterfaceMoveObjectHomeActionSettings)
			{
				return HomePageActionType.Move;
			}

			if (action is WebInterfaceAddGroupMemberHomeActionSettings)
			{
				return HomePageActionType.AddToGroup;
			}

			if (action is WebInterfaceRemoveGroupMemberHomeActionSettings)
			{
				return HomePageActionType.RemoveFromGroup;
			}

			if (action is WebInterfaceManageGroupMembershipHomeActionSettings)
			{
				return HomePageActionType.ManageGroupMembership;
			}

			if (action is WebInterfaceDeleteObjectHomeActionSettings)
			{
				return HomePageActionType.Delete;
			}

			if (action is WebInterfaceCreateMailboxHomeActionSettings)
			{
				return HomePageActionType.CreateMailbox;
			}

			if (action is WebInterfaceSendSmsHomeActionSettings)
			{
				return HomePageActionType.SendSms;
			}

			if (action is WebInterfaceCustomCommandHomeActionSettings)
			{
				return HomePageActionType.CustomCommand;
			}

			if (action is WebInterfaceExternalLinkHomeActionSettings)
			{
				return HomePageActionType.LinkToURL;
			}

			return HomePageActionType.None;
		}

		private void LoadActionNameSettings(WebInterfaceHomeActionSettings action)
		{
			_actionName = action.Name;
			_actionDescription = action.Description;
			_actionConfirmation = action.Confirmation;
		}

		/// <summary>
		/// The object type must be set before LoadActionCustomFormViewSettings, because
		/// LoadDefaultForm looks up the default layout by _createActionObjectType.
		/// </summary>
		private void LoadCreateObjectActionSettings(WebInterfaceCreateObjectHomeActionSettings action)
		{
			LoadActionNameSettings(action);

			LoadActionTargetContainerSettings(action.ParentContainerSelectionInfoSettings);
			_createActionObjectType = action.ObjectType;

			LoadActionCustomFormViewSettings(action.UseCustomFormView, action.CustomFormView);

            LoadActionPredefinedFields(action.PredefinedFields);
		}

		private void LoadModifyObjectActionSettings(WebInterfaceModifyObjectHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);

			// Set before the form load for the same reason: the default editor form is looked up
			// by this type.
			_modifyActionObjectType = action.ObjectType;

			LoadActionCustomFormViewSettings(action.UseCustomFormView, action.CustomFormView);

            LoadActionPredefinedFields(action.PredefinedFields);
		}

		private void LoadMoveObjectActionSettings(WebInterfaceMoveObjectHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			LoadActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);
		}

		private void LoadCopyObjectActionSettings(WebInterfaceCopyObjectHomeActionSettings action)
		{
			LoadActionNameSettings(action);

			LoadTargetObjectActionSettings(action);			

			// Set before the form load, which looks up the default creator form by the copy type.
			_copyActionObjectType = action.ObjectType;

			LoadActionTargetContainerSettings(action.TargetContainerSelectionInfoSettings);

			LoadActionCustomFormViewSettings(action.UseCustomFormView, action.CustomFormView);

            LoadActionPredefinedFields(action.PredefinedFields);
		}

		private void LoadViewObjectsActionSettings(WebInterfaceViewObjectsHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			LoadTargetObjectActionSettings(action);
			// Set before the details view load, which looks up the default details view by this
			// type.
			_viewActionObjectType = action.ObjectType;
			LoadActionCustomDetailsViewSettings(action.UseCustomDetailsView, action.CustomDetailsView);
		}

		private void LoadChangeGroupMembershipActionSettings(WebInterfaceChangeGroupMemberHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			LoadActionGroupSelectionSettings(action.GroupSelectionInfoSettings);
		}

		/// <summary>
		/// Inverse of SaveManageGroupMembershipActionSettings. The type lists are reset first,
		/// which for this action allows only groups. The stored group filter and base container are
		/// then read into the object-selection fields, with an empty value meaning the flag is off.
		/// </summary>
		private void LoadManageGroupMembershipActionSettings(WebInterfaceManageGroupMembershipHomeActionSettings action)
		{
			LoadActionNameSettings(action);

			SetDefaultActionTargetSelectionObjectTypesSettings();

			if (string.IsNullOrEmpty(action.GroupSelectionInfoSettings.LdapFilter))
			{
				_allowSelectingObjectsMatchingFilterOnly = false;
				_targetObjectSelectionFilter = string.Empty;
			} 
			else
			{
				_allowSelectingObjectsMatchingFilterOnly = true;
				_targetObjectSelectionFilter = action.GroupSelectionInfoSettings.LdapFilter;
			}

			if (string.IsNullOrEmpty(action.GroupSelectionInfoSettings.BaseContainerDN))
			{
				_allowSelectingUnderSpecificObjectsOnly = false;
				_targetObjectSelectionContainerDn = string.Empty;
			} 
			else
			{
				_allowSelectingUnderSpecificObjectsOnly = true;
				_targetObjectSelectionContainerDn = action.GroupSelectionInfoSettings.BaseContainerDN;
			}

			TargetObjectAutoStartSearch = action.GroupSelectionInfoSettings.AutoStartSearch;
		}

		private void LoadCustomCommandActionSettings(WebInterfaceCustomCommandHomeActionSettings action)
		{
			// The id must be set before the target load. LoadActionTargetObjectSelectionSettings
			// rebuilds the type lists through SetDefaultActionTargetSelectionObjectTypesSettings,
			// which looks the command up by this id. CustomCommand is outside
			// CanSelectObjectTypes, so its allowed types come from the command, not from the
			// stored list.
			_customCommandId = action.CustomCommandId;
			LoadTargetObjectActionSettings(action);
		}

		private void LoadSendSmsActionSettings(WebInterfaceSendSmsHomeActionSettings action)
		{
			LoadTargetObjectActionSettings(action);
			_defaultText = action.DefaultText;
			_forceUseDefaultText = action.ForceUseDefaultText;
		}

		private void LoadExternalLinkActionSettings(WebInterfaceExternalLinkHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			_linkToURL = action.ExternalUrl;
			_openInNewWindow = action.OpenInNewWindow;
		}

		private void LoadTargetObjectActionSettings(WebInterfaceTargetObjectHomeActionSettings action)
		{
			LoadActionNameSettings(action);
			LoadActionTargetObjectSelectionSettings(action.TargetObjectSelectionSettings);
		}

		/// <summary>
		/// Inverse of SaveActionTargetObjectSelectionSettings. Each restriction flag is derived
		/// from whether its stored value is empty, for example a non-empty BaseContainerDn turns
		/// AllowSelectingUnderSpecificObjectOnly on.
		/// </summary>
		private void LoadActionTargetObjectSelectionSettings(WebInterfaceTargetObjectSelectionInfoSettings settings)
		{
            _targetSelectionType = settings.SelectionType;
			this.TargetObjectSpecificDN = settings.SelectSpecificObjectDN;
			_allowMultipleSelection = settings.AllowMultipleSelection;

			if (string.IsNullOrEmpty(settings.BaseContainerDn))
			{
				_allowSelectingUnderSpecificObjectsOnly = false;
				_targetObjectSelectionContainerDn = string.Empty;
			} 
			else
			{
				_allowSelectingUnderSpecificObjectsOnly = true;
				_targetObjectSelectionContainerDn = settings.BaseContainerDn;
			}

		    // Default lists are rebuilt for the loaded type first. For types that allow choosing,
		    // the allowed list is then replaced by the stored one, and the restriction flag
		    // follows its count. For example, stored [user, group] gives the flag true with those
		    // two types. An empty stored list gives false and an empty allowed list, while the
		    // default list keeps its values.
		    SetDefaultActionTargetSelectionObjectTypesSettings();
            if (CanSelectObjectTypes())
            {
                _allowedObjectsTypes.Clear();
                _allowedObjectsTypes.AddRange(settings.AllowedObjectTypes.ToList());

                this.AllowSelectingObjectsOfSpecificTypesOnly = 
					_allowedObjectsTypes.Count > 0;
            }

			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				_allowSelectingObjectsMatchingFilterOnly = false;
				_targetObjectSelectionFilter = string.Empty;
			} 
			else
			{
				_allowSelectingObjectsMatchingFilterOnly = true;
				_targetObjectSelectionFilter = settings.LdapFilter;
			}

			this.TargetObjectAutoStartSearch = settings.AutoStartSearch;
		}

		/// <summary>
		/// Inverse of SaveActionTargetContainerSettings. An empty root DN, default DN or filter
		/// reads back as the matching flag off, and CanRootContainerBeSelected is negated into the
		/// disallow flag.
		/// </summary>
		private void LoadActionTargetContainerSettings(WebInterfaceContainerSelectionSettings settings)
		{
			if (string.IsNullOrEmpty(settings.RootContainerDN))
			{
				_allowSelectingOnlySubtree = false;
				_rootContainerDn = string.Empty;
			} 
			else
			{
				_allowSelectingOnlySubtree = true;
				_rootContainerDn = settings.RootContainerDN;
			}

			_disallowSelectingRootContainer = !settings.CanRootContainerBeSelected;

			if (string.IsNullOrEmpty(settings.DefaultContainerDn))
			{
				_selectDefaultTargetContainer = false;
				_targetContainerDn = string.Empty;
			} 
			else
			{
				_selectDefaultTargetContainer = true;
				_targetContainerDn = settings.DefaultContainerDn;
			}

			_alwaysUseDefaultContainer = settings.ForceUseDefaultContainer;
			
			_allowSelectingOUsOnly = settings.SelectOrganizationalUnitsOnly;

			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				_selectContainerMatchingFilterOnly = false;
				_targetContainerSelectionFilter = string.Empty;
			} 
			else
			{
				_selectContainerMatchingFilterOnly = true;
				_targetContainerSelectionFilter = settings.LdapFilter;
			}

			this.TargetContainerAutoStartSearch = settings.AutoStartSearch;
		}

		/// <summary>
		/// Inverse of SaveActionGroupSelectionSettings. A SpecificGroup selection turns on the
		/// forced group. Types count as restricted if either the scope or the type differs from
		/// Unknown, and both values are then kept as stored.
		/// </summary>
		private void LoadActionGroupSelectionSettings(WebInterfaceGroupSelectionInfoSettings settings)
		{
			if (settings.SelectionType == GroupSelectionType.SpecificGroup)
			{
				_alwaysModifySpecifiedGroup = true;
				_forcedSelectedGroupDn = settings.ForcedSelectedGroupDn;
			} 
			else
			{
				_alwaysModifySpecifiedGroup = false;
				_forcedSelectedGroupDn = string.Empty;
			}

			_allowGroupMultipleSelection = settings.AllowMultipleSelection;

			if (string.IsNullOrEmpty(settings.BaseContainerDN))
			{
				_allowSelectingGroupsUnderSpecificObjectOnly = false;
				_targetGroupBaseContainerDn = string.Empty;
			} 
			else
			{
				_allowSelectingGroupsUnderSpecificObjectOnly = true;
				_targetGroupBaseContainerDn = settings.BaseContainerDN;
			}

			if (settings.GroupScope != SearchGroupScopes.Unknown || settings.GroupType != SearchGroupTypes.Unknown) 
			{
				_allowSelectingGroupsOfSpecificTypesOnly = true;
				_allowedGroupScopes = settings.GroupScope;
				_allowedGroupTypes = settings.GroupType;
			} 
			else
			{
				_allowSelectingGroupsOfSpecificTypesOnly = false;
				_allowedGroupScopes = SearchGroupScopes.Unknown;
				_allowedGroupTypes = SearchGroupTypes.Unknown;
			}

			if (string.IsNullOrEmpty(settings.LdapFilter))
			{
				_allowSelectingGroupsMatchingFilterOnly = false;
				_targetGroupSelectionFilter = string.Empty;
			} 
			else
			{
				_allowSelectingGroupsMatchingFilterOnly = true;
				_targetGroupSelectionFilter = settings.LdapFilter;
			}

			TargetGroupAutoStartSearch = settings.AutoStartSearch;
		}

		/// <summary>
		/// Looks up the default layout first, because it is needed in every branch. A stored custom
		/// form is copied into the working form. Otherwise the default is copied if it exists, and
		/// with no default the custom flag is forced on with the working form left as the
		/// constructor built it. The default's configuration object is recorded whenever a default
		/// exists, even when the custom form is used.
		/// </summary>
		private void LoadActionCustomFormViewSettings(bool useCustomFormArg, WebInterfaceObjectFormViewSettings customFormArg)
		{
			WebInterfaceObjectFormViewSettings defaultFormView = LoadDefaultForm();

			if (useCustomFormArg)
			{
				this.UseCustomForm = true;
				customFormArg.CopyTo(CustomFormSettings);
				// Save is called on the working form right after the stored layout is copied in,
				// before any page can change it.
				CustomFormSettings.Save();
			}
			else
			{
				if (defaultFormView != null)
				{
					this.UseCustomForm = false;
					defaultFormView.CopyTo(CustomFormSettings);
				}
				else
				{
					this.UseCustomForm = true;
				}
			}

			if (defaultFormView != null)
			{
				this.CustomFormSettings.DefaultConfigurationObject =
					defaultFormView.ConfigurationObject;
			}

			_defaultFormAvailable = (defaultFormView != null);
		}

		/// <summary>
		/// Same sequence as LoadActionCustomFormViewSettings, for the details view of ViewObjects.
		/// </summary>
		private void LoadActionCustomDetailsViewSettings(bool useCustomDetailsView, WebInterfaceObjectDetailsViewSettings customDetailsView)
		{
			WebInterfaceObjectDetailsViewSettings defaultDetailsView = LoadDefaultDetailsView();

			if (useCustomDetailsView)
			{
				this.UseCustomDetailsView = true;
				customDetailsView.CopyTo(CustomDetailsViewSettings);
				CustomDetailsViewSettings.Save();
			}
			else
			{
				if (defaultDetailsView != null)
				{
					this.UseCustomDetailsView = false;
					defaultDetailsView.CopyTo(CustomDetailsViewSettings);
				}
				else
				{
					this.UseCustomDetailsView = true;
				}
			}

			if (defaultDetailsView != null)
			{
				this.CustomDetailsViewSettings.DefaultConfigurationObject =
					defaultDetailsView.ConfigurationObject;
			}

			_defaultDetailsViewAvailable = (defaultDetailsView != null);
		}

        /// <summary>
        /// Replaces the working map with the stored one, so entries from earlier defaults do not
        /// survive loading.
        /// </summary>
        private void LoadActionPredefinedFields(IDictionary<string, string> fieldMap)
        {
            _predefinedFields.Clear();
            foreach (var pair in fieldMap)
            {
                _predefinedFields[pair.Key] = pair.Value;
            }
        }
		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs once when the form loads, after the caller has set Mode, ActionType or
		/// ActionSettings. Add mode shows a warning when the service schema could not be obtained,
		/// then applies defaults anyway. Edit mode loads the given settings and, when none were
		/// given, keeps the constructor defaults. AddWizardPages comes last because the page set
		/// depends on the action type just settled.
		/// </summary>
		private void homePageActionWizard_Load(object sender, EventArgs e)
		{
			if (Mode == WinForms.Common.Wizard.WizardMode.Add)
			{
				if (_serviceSchema == null)
				{
					MessageBox.Show(_resources.GetString("serviceUnavailableWarning"), 
									this.Text,
									MessageBoxButtons.OK, 
									MessageBoxIcon.Warning, 
									MessageBoxDefaultButton.Button1,
									MainForm.CurrentCultureMessageBoxOptions);
				}

				SetDefaultActionSettings();
			} 
			else 
			{
				if (_actionSettings != null)
				{
					LoadActionSettings(_actionSettings);
				}
			}

			AddWizardPages();
		}

		/// <summary>
		/// Edit mode writes the wizard state into _actionSettings on every close, before the result
		/// is checked. If the dialog did not end with OK and the object reports changes, the user
		/// chooses. Yes validates the current page: a failure keeps the form open, and success
		/// turns the result into OK. Cancel keeps the form open. Add mode creates and fills a
		/// settings object only on OK.
		/// </summary>
		private void homePageActionWizard_Closing(object sender, CancelEventArgs e)
		{
			if (Mode == WinForms.Common.Wizard.WizardMode.Edit)
			{
				// The current page updates its data first, so its latest input reaches the wizard
				// fields before SaveActionSettings reads them.
				CurrentPage.UpdateData(true);

				SaveActionSettings();
				
				if ((DialogResult != DialogResult.OK) && _actionSettings.IsModified())
				{
					DialogResult result = MessageBox.Show(Strings.ConfigurationSettingsModifiedMessage, 
														  this.Text, 
														  MessageBoxButtons.YesNoCancel, 
														  MessageBoxIcon.Warning, 
														  MessageBoxDefaultButton.Button1,
														  MainForm.CurrentCultureMessageBoxOptions);

					switch (result)
					{
						case DialogResult.Yes:
							if (!CurrentPage.ValidateData())
							{
								e.Cancel = true;
								return;
							}
							DialogResult = DialogResult.OK;
							break;

						case DialogResult.Cancel:
							e.Cancel = true;
							break;
					}
				}
			} 
			else 
			{
				if (DialogResult == DialogResult.OK)
				{
					_actionSettings = CreateActionSettings();
					SaveActionSettings();
				}
			}
		}

		#endregion

	    /// <summary>
	    /// Only on pages past SelectActionPage, and only for the four object-typed actions, the
	    /// title gets the formatted action name appended. For example, if baseTitle were "Wizard",
	    /// the template "New {0}" and the display name "User", the result would be "Wizard - New
	    /// User". A missing template formats to an empty string, leaving the base title alone.
	    /// </summary>
	    public override string GetWindowTitleText()
	    {
	        string baseTitle = base.GetWindowTitleText();

            if (CurrentPage is SelectActionPage)
            {
                return baseTitle;
            }

	        var objectType = string.Empty;
	        var resource = string.Empty;

	        switch (ActionType)
	        {
	            case HomePageActionType.CreateNew:
	                objectType = _createActionObjectType;
	                resource = _resources.GetString("createObjectActionNameTemplate");
	                break;

	            case HomePageActionType.Modify:
	                objectType = _modifyActionObjectType;
	                resource = _resources.GetString("modifyObjectActionNameTemplate");
	                break;

	            case HomePageActionType.Copy:
	                objectType = _copyActionObjectType;
	                resource = _resources.GetString("copyObjectActionNameTemplate");
	                break;

	            case HomePageActionType.ViewObjects:
	                objectType = _viewActionObjectType;
	                resource = _resources.GetString("viewObjectsActionName");
	                break;
	            default:
	                return baseTitle;
	        }

	        var objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, this._serviceSchema);

	        var actionName = string.Format(CultureInfo.CurrentCulture, resource ?? "", objectTypeDisplayName);

            if (string.IsNullOrEmpty(actionName))
            {
                return baseTitle;
            }

	        return baseTitle + " - " + actionName;
	    }

		/// <summary>
		/// Disposes the container of components when it exists, then lets the base class release
		/// the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the resource manager first, then one instance of every page, each bound to this
		/// wizard. Pages are only registered later by AddWizardPages. The Load and Closing handlers
		/// that drive loading and saving are attached here, so the form must be built through this
		/// method for any of that to run.
		/// </summary>
		private void InitializeComponent()
		{
			_resources = new ComponentResourceManager(typeof(HomePageActionWizard));
			selectActionPage = new SelectActionPage(this);
			actionNamePage = new ActionNamePage(this);
			targetObjectSelectionPage = new TargetObjectSelectionPage(this);
			targetContainerSelectionPage = new TargetContainerSelectionPage(this);
			formCustomizationPage = new FormCustomizationPage(this);
			targetGroupSelectionPage = new TargetGroupSelectionPage(this);
			smsSettingsPage = new SmsSettingsPage(this);
			_viewObjectsActionNamePage = new ViewObjectsActionNamePage(this);
			_objectSelectionPage = new ObjectSelectionPage(this);
			_copyActionObjectSelectionPage = new CopyActionObjectSelectionPage(this);
			_viewObjectsViewCustomizationPage = new ViewObjectsViewCustomizationPage(this);
			this.Name = "HomePageActionWizard";
			this.Load += new EventHandler(homePageActionWizard_Load);
			this.Closing += new CancelEventHandler(homePageActionWizard_Closing);
		}
	}
}
