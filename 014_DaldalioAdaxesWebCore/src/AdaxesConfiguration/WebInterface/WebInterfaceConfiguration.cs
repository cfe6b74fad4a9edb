/*
 * Describes one web interface configuration, built from a WebInterfaceConfigurationDto on top of
 * WebInterfaceConfigurationBase. The constructor copies every value from the DTO. A missing id
 * becomes Guid.Empty, a missing priority becomes 0, and missing enable flags become false.
 * Settings sub-objects are copied as they are and may be null. Columns, browsing filter, mouseover
 * popups, quick select and filter, operations, actions and theme have setters, so those can be
 * replaced after construction. All other values stay fixed. DisplayName falls back from the stored
 * name to a default derived from the id, and then to the base Name.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public sealed class WebInterfaceConfiguration : WebInterfaceConfigurationBase
	{
		private readonly Guid id;
		private readonly int priority;
		private readonly string displayName;

		private readonly bool reportsEnabled;
		private readonly bool searchEnabled;		
		private readonly bool homePageEnabled;
		private readonly bool useCommonSignInSettings;

		private readonly AccessControlSettingsDto accessControlForUsers;
		private readonly ComponentsSettingsDto components;
		private readonly AccountPasswordStatusSettingsDto accountAndPasswordStatuses;
		private readonly UserImagesSettingsDto userImages;
		/// <summary>
		/// Not readonly, because Columns has a setter; the same applies to browsingFilter,
		/// operations, actions, mouseoverPopups, quickSelectAndFilter, theme and idleSignOut.
		/// </summary>
		private BrowsingColumnsSettingsDto columns;
		private readonly NavigationSettingsDto navigation;
		private BrowsingFilterSettingsDto browsingFilter;
		private readonly FormsAndViewsSettingsDto formsAndViews;
		private OperationsSettingsDto operations;
		private readonly ExecutionLogSettingsDto executionLog;
		private readonly HomePageHeaderSettingsDto homePageHeader;
		private readonly HomePageContentSettingsDto homePageContent;
		private readonly HomePageCardsSettingsDto homePageCards;
		private readonly HomePageChartsSettingsDto homePageCharts;
		private ActionsSettingsDto actions;
		private readonly PageFooterSettingsDto pageFooter;
		private readonly SearchSettingsDto search;
		private readonly ReportsSettingsDto reports;
		private MouseoverPopupSettingsDto mouseoverPopups;
		private QuickSelectFilterSettingsDto quickSelectAndFilter;
		private ThemeSettingsDto theme;
		private IdleSignOutSettingsDto idleSignOut;

		public WebInterfaceConfiguration(WebInterfaceConfigurationDto dto, TranslationCollection embeddedTranslations)
			: base(dto, embeddedTranslations, dto?.InitialBuiltInId?.ToString())
		{
			// A null id becomes Guid.Empty, and that value is also what DisplayName passes to
			// GetWebInterfaceDefaultDisplayName.
			id = dto.Id ?? Guid.Empty;
			priority = dto.Priority ?? 0;
			displayName = dto.DisplayName;
			// Unset flags count as disabled.
			reportsEnabled = dto.ReportsEnabled ?? false;
			searchEnabled = dto.SearchEnabled ?? false;
			homePageEnabled = dto.HomePageEnabled ?? false;
			useCommonSignInSettings = dto.UseCommonSignInSettings ?? false;
			// Settings sub-objects are assigned by reference; a null in the DTO stays null here.
			accessControlForUsers = dto.AccessControlForUsers;
			components = dto.Components;
			accountAndPasswordStatuses = dto.AccountAndPasswordStatuses;
			userImages = dto.UserImages;
			columns = dto.Columns;
			navigation = dto.Navigation;
			browsingFilter = dto.BrowsingFilter;
			formsAndViews = dto.FormsAndViews;
			operations = dto.Operations;
			executionLog = dto.ExecutionLog;
			homePageHeader = dto.HomePageHeader;
			homePageContent = dto.HomePageContent;
			homePageCards = dto.HomePageCards;
			homePageCharts = dto.HomePageCharts;
			actions = dto.Actions;
			pageFooter = dto.PageFooter;
			search = dto.Search;
			reports = dto.Reports;
			mouseoverPopups = dto.MouseoverPopups;
			quickSelectAndFilter = dto.QuickSelectAndFilter;
			theme = dto.Theme;
			idleSignOut = dto.IdleSignOut;
		}

		public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.WebInterface;
		/// <summary>
		/// Resolution order is the explicit display name, then the default name for the id, then
		/// Name. For example, if displayName is "" and no default exists for the id, Name is
		/// returned.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				if (!String.IsNullOrEmpty(displayName))
				{
					return displayName;
				}

				// Only reached when no explicit display name was configured.
				string defaultDisplayName = GetWebInterfaceDefaultDisplayName(id);

				if (!String.IsNullOrEmpty(defaultDisplayName))
				{
					return defaultDisplayName;
				}

				return Name;
			}
		}

		public Guid Id => id;
		public int Priority => priority;
		public AccessControlSettingsDto AccessControlForUsers => accessControlForUsers;
		public ComponentsSettingsDto Components => components;		
		public AccountPasswordStatusSettingsDto AccountAndPasswordStatuses	=> accountAndPasswordStatuses;	
		public UserImagesSettingsDto UserImages => userImages;
		/// <summary>
		/// Replacing Columns after construction changes what later readers of this configuration
		/// see.
		/// </summary>
		public BrowsingColumnsSettingsDto Columns
		{
			get { return columns; }
			set { columns = value; }
		}
		public NavigationSettingsDto Navigation => navigation;
		public BrowsingFilterSettingsDto BrowsingFilter
		{
			get { return browsingFilter; }
			set { browsingFilter = value; }
		}
		public MouseoverPopupSettingsDto MouseoverPopups
		{
			get { return mouseoverPopups; }
			set { mouseoverPopups = value; }
		}
		public QuickSelectFilterSettingsDto QuickSelectAndFilter
		{
			get { return quickSelectAndFilter; }
			set { quickSelectAndFilter = value; }
		}
		public FormsAndViewsSettingsDto FormsAndViews => formsAndViews;
		public OperationsSettingsDto Operations
		{
			get { return operations; }
			set { operations = value; }
		}

		public ExecutionLogSettingsDto ExecutionLog => executionLog;
		public HomePageHeaderSettingsDto HomePageHeader => homePageHeader;
		public HomePageContentSettingsDto HomePageContent => homePageContent;
		public HomePageCardsSettingsDto HomePageCards => homePageCards;
		public HomePageChartsSettingsDto HomePageCharts => homePageCharts;
		public ActionsSettingsDto Actions
		{
			get { return actions; }
			set { actions = value; }
		}
		public PageFooterSettingsDto PageFooter => pageFooter;
		/// <summary>
		/// Each of these flags is false when the DTO left it unset, never null.
		/// </summary>
		public bool ReportsEnabled => reportsEnabled;
		public bool SearchEnabled => searchEnabled;
		public bool HomePageEnabled => homePageEnabled;
		public bool UseCommonSignInSettings => useCommonSignInSettings;

		public SearchSettingsDto Search => search;
		public ReportsSettingsDto Reports => reports;
		public ThemeSettingsDto Theme
		{
			get { return theme; }
			set { theme = value; }
		}
		public IdleSignOutSettingsDto IdleSignOut => idleSignOut;
	}
}
