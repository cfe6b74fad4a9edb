using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// WebUI type configuration info.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
		Justification = "ManagementFormsViewsSettings has IDisposable.")]
	public sealed class WebUITypeConfiguration : WebUIConfiguration
	{
		/// <summary>
		/// Key for resources containing the default display name of the WebUI type.
		/// </summary>
		public const string DisplayNameResourceKey = "Configuration.WebUIDisplayName";

		#region Fields

		/// <summary>
		/// The id is not checked, so Guid.Empty is accepted. It is used as the key for the
		/// translated default display name.
		/// </summary>
		private readonly Guid id;
		/// <summary>
		/// Priority is fixed at construction and has no setter.
		/// </summary>
		private readonly int priority;
		private readonly string displayName;

		/// <summary>
		/// These flags are read-only after construction, so an unset nullable flag is permanently
		/// false for this instance.
		/// </summary>
		private readonly bool reportsEnabled;
		private readonly bool searchEnabled;
		private readonly bool homePageEnabled;
		private readonly bool signInUseCommonSettingsEnabled;

		/// <summary>
		/// These fields are never null after the constructor runs, because each one is either taken
		/// from the parameters or given a default. MakeReadOnly depends on this.
		/// </summary>
		private AccessControlSettings accessControlForUsers;
		private ComponentsSettings componentsSettings;
		private BrowsingAccountPasswordStatusSettings browsingAccountPasswordStatusSettings;
		private BrowsingUserImagesSettings browsingUserImagesSettings;
		private BrowsingColumnsSettings browsingColumnsSettings;
		private BrowsingNavigationSettings browsingNavigationSettings;
		private BrowsingFilterOptionsSettings browsingFilterOptionsSettings;
		private ManagementFormsViewsSettings managementFormsViewsSettings;
		private ManagementOperationsSettings managementOperationsSettings;
		private ManagementExecutionLogSettings managementExecutionLogSettings;
		private HomePageHeaderSettings homePageHeaderSettings;
		private HomePageContentSettings homePageContentSettings;
		private HomePageCardsSettings homePageCardsSettings;
		private HomePageChartsSettings homePageChartsSettings;
		private ActionsSettings actionsSettings;
		private PageFooterSettings pageFooterSettings;
		private SearchSettings searchSettings;
		private ReportsSettings reportsSettings;
		private MouseoverPopupSettings mouseoverPopupSettings;
		private QuickSelectFilterSettings quickSelectFilterSettings;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUITypeConfiguration"/> class.
		/// </summary>
		/// <param name="id">The WebUI configuration identifier.</param>
		/// <param name="parameters">The WebUI configuration parameters.</param>
		/// <param name="translations">The translations.</param>
		/// <param name="initialBuiltInConfigurationId">Initial built-in configuration identifier that was used to create this
		/// configuration.</param>
		/// <exception cref="ArgumentNullException"><paramref name="parameters"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">The specified parameters are not valid.</exception>
		public WebUITypeConfiguration(
			Guid id,
			WebUITypeConfigurationParameters parameters,
			TranslationCollection translations,
			string initialBuiltInConfigurationId)
			: base(parameters, translations, initialBuiltInConfigurationId)
		{
			// The base constructor runs before this check and also receives parameters. That means
			// a null argument reaches the base class first.
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			this.id = id;
			// For example, an unset priority becomes 0, and a priority of 5 stays 5.
			this.priority = parameters.Priority.HasValue ? parameters.Priority.Value : 0;
			this.displayName = parameters.DisplayName;

			// For example, null gives false and false gives false. Only an explicit true turns the
			// feature on.
			this.reportsEnabled = parameters.ReportsEnabled.HasValue && parameters.ReportsEnabled.Value;
			this.homePageEnabled = parameters.HomePageEnabled.HasValue && parameters.HomePageEnabled.Value;
			this.searchEnabled = parameters.SearchEnabled.HasValue && parameters.SearchEnabled.Value;
			this.signInUseCommonSettingsEnabled = parameters.SignInUseCommonSettingsEnabled.HasValue && parameters.SignInUseCommonSettingsEnabled.Value;

			// Each settings object supplied in the parameters is stored by reference, not copied.
			// Later changes to the parameters object are therefore seen here too.
			if (parameters.AccessControlForUsers != null)
			{
				this.accessControlForUsers = parameters.AccessControlForUsers;
			}
			else
			{
				// The default when nothing is configured is all users, with no extra lists.
				this.accessControlForUsers = new AccessControlSettings(ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROL_ALLUSERS, null, null);
			}

			if (parameters.ComponentsSettings != null)
			{
				this.componentsSettings = parameters.ComponentsSettings;
			}
			else
			{
				// With no component settings configured, every component is off and the prompt
				// frequency is set to every sign-in.
				this.componentsSettings = new ComponentsSettings(
					false,
					false,
					false,
					false,
					ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.ADM_WEBUI_USERPASSWORDCHANGEPROMPTFREQUENCY_EVERYSIGNIN,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					false);
			}

			if (parameters.BrowsingAccountPasswordStatusSettings != null)
			{
				this.browsingAccountPasswordStatusSettings = parameters.BrowsingAccountPasswordStatusSettings;
			}
			else
			{
				// By default the password status display is off. Both numeric arguments are 0.
				this.browsingAccountPasswordStatusSettings = new BrowsingAccountPasswordStatusSettings(
					false,
					ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_VALIDBUTSOONTOBEEXPIRED,
					0,
					0);
			}

			if (parameters.BrowsingUserImagesSettings != null)
			{
				this.browsingUserImagesSettings = parameters.BrowsingUserImagesSettings;
			}
			else
			{
				this.browsingUserImagesSettings = new BrowsingUserImagesSettings(false, false, null);
			}

			if (parameters.BrowsingColumnsSettings != null)
			{
				this.browsingColumnsSettings = parameters.BrowsingColumnsSettings;
			}
			else
			{
				this.browsingColumnsSettings = new BrowsingColumnsSettings(null, null, 0);
			}

			if (parameters.BrowsingNavigationSettings != null)
			{
				this.browsingNavigationSettings = parameters.BrowsingNavigationSettings;
			}
			else
			{
				this.browsingNavigationSettings = new BrowsingNavigationSettings(false, false, false, false, false, false, null, false, false, false, false);
			}

			if (parameters.BrowsingFilterOptionsSettings != null)
			{
				this.browsingFilterOptionsSettings = parameters.BrowsingFilterOptionsSettings;
			}
			else
			{
				this.browsingFilterOptionsSettings = new BrowsingFilterOptionsSettings(null, false, null);
			}

			if (parameters.ManagementFormsViewsSettings != null)
			{
				this.managementFormsViewsSettings = parameters.ManagementFormsViewsSettings;
			}
			else
			{
				// This instance is disposable. It is created and owned here, while a supplied one
				// is shared with the parameters.
				this.managementFormsViewsSettings = new ManagementFormsViewsSettings(null);
			}

			if (parameters.ManagementOperationsSettings != null)
			{
				this.managementOperationsSettings = parameters.ManagementOperationsSettings;
			}
			else
			{
				// Empty arrays are used rather than null, so consumers can enumerate operations
				// without a null check.
				this.managementOperationsSettings = new ManagementOperationsSettings(
					new Operations.OperationConfiguration[0],
					new Operations.CustomCommandOperationConfiguration[0]);
			}

			if (parameters.ManagementExecutionLogSettings != null)
			{
				this.managementExecutionLogSettings = parameters.ManagementExecutionLogSettings;
			}
			else
			{
				// The default execution log mode is never shown. The expand mode still has a value
				// so the pair is always complete.
				this.managementExecutionLogSettings = new ManagementExecutionLogSettings(
					ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM.ADM_WEBUI_EXECUTIONLOG_SHOWNEVER,
					ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOG_EXPANDALWAYS);
			}

			if (parameters.HomePageHeaderSettings != null)
			{
				this.homePageHeaderSettings = parameters.HomePageHeaderSettings;
			}
			else
			{
				this.homePageHeaderSettings = new HomePageHeaderSettings(false);
			}

			if (parameters.HomePageContentSettings != null)
			{
				this.homePageContentSettings = parameters.HomePageContentSettings;
			}
			else
			{
				this.homePageContentSettings = new HomePageContentSettings(null);
			}

			if (parameters.HomePageCardsSettings != null)
			{
				this.homePageCardsSettings = parameters.HomePageCardsSettings;
			}
			else
			{
				// The default cards are all disabled. The change-password pane keeps its numeric
				// arguments of 7 and 3 even while it is off.
				this.homePageCardsSettings = new HomePageCardsSettings(
					new PasswordSelfServicePaneSettings(false, false),
					new ChangePasswordPaneSettings(false, 7, 3, false, false),
					new HomePagePaneSettings(false),
					new HomePagePaneSettings(false));
			}

			if (parameters.HomePageChartsSettings != null)
			{
				this.homePageChartsSettings = parameters.HomePageChartsSettings;
			}
			else
			{
				this.homePageChartsSettings = new HomePageChartsSettings(false, null);
			}

			if (parameters.ActionsSettings != null)
			{
				this.actionsSettings = parameters.ActionsSettings;
			}
			else
			{
				this.actionsSettings = new ActionsSettings(null, null, new Actions.Parts.MyApprovalsRequestsSettings(false, false, false, false, false, false, false));
			}

			if (parameters.PageFooterSettings != null)
			{
				this.pageFooterSettings = parameters.PageFooterSettings;
			}
			else
			{
				this.pageFooterSettings = new PageFooterSettings(false, null);
			}

			if (parameters.SearchSettings != null)
			{
				this.searchSettings = parameters.SearchSettings;
			}
			else
			{
				this.searchSettings = new SearchSettings(null, null, null, null, null);
			}

			if (parameters.MouseoverPopupSettings != null)
			{
				this.mouseoverPopupSettings = parameters.MouseoverPopupSettings;
			}
			else
			{
				// Unlike the other defaults, this one is built by a shared helper, so changes to
				// the default should be made there.
				this.mouseoverPopupSettings = WebUITypeConfigurationSettingsHelper.CreateDefaultMouseoverPopupSettings();
			}

			if (parameters.ReportsSettings != null)
			{
				this.reportsSettings = parameters.ReportsSettings;
			}
			else
			{
				// The default reports settings use normal visibility for both visibility-mode
				// arguments and have all flags off.
				this.reportsSettings = new ReportsSettings(
					false,
					ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_NORMAL,
					null,
					false,
					ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_NORMAL,
					null,
					false,
					false,
					false,
					false);
			}

			if (parameters.QuickSelectFilterSettings != null)
			{
				this.quickSelectFilterSettings = parameters.QuickSelectFilterSettings;
			}
			else
			{
				this.quickSelectFilterSettings = new QuickSelectFilterSettings(null, null);
			}
		}

		#endregion

		#region WebUIConfiguration implementation

		/// <inheritdoc/>
		public override WebUIConfigurationType ConfigurationType
		{
			get { return WebUIConfigurationType.WebUIType; }
		}

		/// <inheritdoc/>
		public override string DisplayName
		{
			get
			{
				// The display name is resolved in this order: the explicit name, then the
				// translated default for this id, then the base Name. An empty string counts as
				// unset at each step.
				if (!string.IsNullOrEmpty(this.displayName))
				{
					return this.displayName;
				}

				var defaultName = Translations.GetWebUIConfigurationDefaultDisplayName(id);
				if (!string.IsNullOrEmpty(defaultName))
				{
					return defaultName;
				}

				// Reached only when neither an explicit nor a translated name exists.
				return this.Name;
			}
		}

		/// <inheritdoc/>
		public override BootstrapWebUIConfiguration GetBootstrapConfiguration()
		{
			return new BootstrapWebUITypeConfiguration(this);
		}

		/// <inheritdoc/>
		[SuppressMessage(
			"Microsoft.Design",
			"CA1062:Validate arguments of public methods",
			MessageId = "0",
			Justification = "managementFormsViewsSettings is never null.")]
		public override void MakeReadOnly()
		{
			// The base class is marked read-only first, and then the disposable forms/views
			// settings are locked. Other settings objects are not locked here.
			base.MakeReadOnly();

			// This relies on the constructor invariant that this field is never null.
			this.managementFormsViewsSettings.MakeReadOnly();
		}

		#endregion WebUIConfiguration implementation

		#region Properties

		/// <summary>
		/// Gets the WebUI configuration identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public Guid Id
		{
			get { return id; }
		}

		/// <summary>
		/// Gets the priority.
		/// </summary>
		/// <value>The priority.</value>
		public int Priority
		{
			get { return priority; }
		}

		/// <summary>
		/// Gets the access control settings for users.
		/// </summary>
		/// <value>The access control settings for users.</value>
		public AccessControlSettings AccessControlForUsers
		{
			get { return accessControlForUsers; }
		}

		/// <summary>
		/// Gets the components settings.
		/// </summary>
		/// <value>The settings.</value>
		public ComponentsSettings ComponentsSettings
		{
			get { return componentsSettings; }
		}

		/// <summary>
		/// Gets the browsing account password status settings.
		/// </summary>
		/// <value>The browsing account password status settings.</value>
		public BrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
		{
			get { return browsingAccountPasswordStatusSettings; }
		}

		/// <summary>
		/// Gets the browsing user images settings.
		/// </summary>
		/// <value>The user images settings.</value>
		public BrowsingUserImagesSettings BrowsingUserImagesSettings
		{
			get { return browsingUserImagesSettings; }
		}

		/// <summary>
		/// Gets or sets the browsing basic columns settings.
		/// </summary>
		/// <value>The basic columns settings.</value>
		public BrowsingColumnsSettings BrowsingColumnsSettings
		{
			get { return browsingColumnsSettings; }
			set
			{
				// Only this property and the other settable properties check the read-only state.
				// The get-only properties can only be set through the constructor.
				EnsureNotReadOnly();

				// The value is not checked for null, so a setter can undo the non-null guarantee
				// made by the constructor.
				browsingColumnsSettings = value;
			}
		}

		/// <summary>
		/// Gets the browsing navigation settings.
		/// </summary>
		/// <value>The navigation settings.</value>
		public BrowsingNavigationSettings BrowsingNavigationSettings
		{
			get { return browsingNavigationSettings; }
		}

		/// <summary>
		/// Gets or sets the browsing filter options settings.
		/// </summary>
		/// <value>The browsing filter options settings.</value>
		public BrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
		{
			get { return browsingFilterOptionsSettings; }
			set
			{
				EnsureNotReadOnly();

				browsingFilterOptionsSettings = value;
			}
		}

		/// <summary>
		/// Gets or sets the mouseover popup settings.
		/// </summary>
		/// <value>The mouseover popup settings.</value>
		public MouseoverPopupSettings MouseoverPopupSettings
		{
			get { return mouseoverPopupSettings; }
			set
			{
				EnsureNotReadOnly();

				mouseoverPopupSettings = value;
			}
		}

		/// <summary>
		/// Gets or sets the quick select filter settings.
		/// </summary>
		/// <value>The quick select filter settings.</value>
		public QuickSelectFilterSettings QuickSelectFilterSettings
		{
			get { return quickSelectFilterSettings; }
			set
			{
				EnsureNotReadOnly();

				quickSelectFilterSettings = value;
			}
		}

		/// <summary>
		/// Gets the management forms and views settings.
		/// </summary>
		/// <value>The management forms and views settings.</value>
		public ManagementFormsViewsSettings ManagementFormsViewsSettings
		{
			get { return managementFormsViewsSettings; }
		}

		/// <summary>
		/// Gets or sets the management operations settings.
		/// </summary>
		/// <value>The management operations settings.</value>
		public ManagementOperationsSettings ManagementOperationsSettings
		{
			get { return managementOperationsSettings; }
			set
			{
				EnsureNotReadOnly();

				managementOperationsSettings = value;
			}
		}

		/// <summary>
		/// Gets the management execution log settings.
		/// </summary>
		/// <value>The management execution log settings.</value>
		public ManagementExecutionLogSettings ManagementExecutionLogSettings
		{
			get { return managementExecutionLogSettings; }
		}

		/// <summary>
		/// Gets the header settings.
		/// </summary>
		/// <value>The header settings.</value>
		public HomePageHeaderSettings HomePageHeaderSettings
		{
			get { return homePageHeaderSettings; }
		}

		/// <summary>
		/// Gets the content settings.
		/// </summary>
		/// <value>The content settings.</value>
		public HomePageContentSettings HomePageContentSettings
		{
			get { return homePageContentSettings; }
		}

		/// <summary>
		/// Gets the cards settings.
		/// </summary>
		/// <value>The cards settings.</value>
		public HomePageCardsSettings HomePageCardsSettings
		{
			get { return homePageCardsSettings; }
		}

		/// <summary>
		/// Gets the charts settings.
		/// </summary>
		/// <value>The charts settings.</value>
		public HomePageChartsSettings HomePageChartsSettings
		{
			get { return homePageChartsSettings; }
		}

		/// <summary>
		/// Gets or sets the actions settings.
		/// </summary>
		/// <value>The actions settings.</value>
		public ActionsSettings ActionsSettings
		{
			get { return actionsSettings; }
			set
			{
				EnsureNotReadOnly();

				actionsSettings = value;
			}
		}

		/// <summary>
		/// Gets the page footer settings.
		/// </summary>
		/// <value>The page footer settings.</value>
		public PageFooterSettings PageFooterSettings
		{
			get { return pageFooterSettings; }
		}

		/// <summary>
		/// Gets a value indicating whether reports are enabled.
		/// </summary>
		/// <value><c>true</c> if reports are enabled; otherwise <c>false</c>.</value>
		public bool ReportsEnabled
		{
			get { return reportsEnabled; }
		}
		/// <summary>
		/// Gets a value indicating whether search is enabled.
		/// </summary>
		/// <value><c>true</c> if search is enabled; otherwise <c>false</c>.</value>
		public bool SearchEnabled
		{
			get { return searchEnabled; }
		}

		/// <summary>
		/// Gets a value indicating whether the home page is enabled.
		/// </summary>
		/// <value><c>true</c> if the home page is enabled; otherwise <c>false</c>.</value>
		public bool HomePageEnabled
		{
			get { return homePageEnabled; }
		}

		/// <summary>
		/// Gets a value indicating whether custom WebUI and component settings
		/// should be used instead of common settings on the sign-in page.
		/// </summary>
		/// <value><c>true</c> if custom settings are enabled; otherwise <c>false</c>.</value>
		public bool SignInUseCommonSettingsEnabled
		{
			// The value was set from the nullable parameter at construction, with null read as
			// false.
			get { return signInUseCommonSettingsEnabled; }
		}

		/// <summary>
		/// Gets the search settings.
		/// </summary>
		/// <value>The search settings.</value>
		public SearchSettings SearchSettings
		{
			get { return searchSettings; }
		}

		/// <summary>
		/// Gets the reports settings.
		/// </summary>
		/// <value>The reports settings.</value>
		public ReportsSettings ReportsSettings
		{
			get { return reportsSettings; }
		}

		#endregion Properties
	}
}
