/*
 * Defines the bootstrap payloads that describe a web interface configuration to the client. The
 * abstract base fills the fields common to both configuration kinds in InitFrom. Each derived
 * InitFrom calls the base first, casts to its own configuration type and adds its fields. The web
 * interface variant adds id, priority, feature flags, browsing and report settings, an
 * enabled-actions summary, a restrict-all flag and the idle sign-out period.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

using System;
using System.Linq;
using System.Text.Json.Serialization;
using Dto;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;


/// <summary>
/// Registers both subclasses with integer discriminators so that System.Text.Json writes and reads
/// a type discriminator when a value is handled as the base type. Changing 0 or 1 changes the JSON
/// that clients receive.
/// </summary>
[JsonDerivedType(typeof(BootstrapCommonSignInConfigurationDto), 0)]
[JsonDerivedType(typeof(BootstrapWebInterfaceConfigurationDto), 1)]
public abstract class BootstrapWebInterfaceConfigurationBaseDto
{
    public string Name { get; set; }

    public string DisplayName { get; set; }

    public SignInSettingsDto SignIn { get; set; }

    public int SignOutIdlePeriod { get; set; }

    public LogoSettingsDto Logo { get; set; }

    public bool RequestSigningEnabled { get; set; }

    public ColorsSettingsDto Colors { get; set; }

    public HelpSupportLinkSettingsDto HelpAndSupport { get; set; }

    public PreAuthPageSettingsDto PreAuth { get; set; }

    public ExecutionLogSettingsDto ExecutionLog { get; set; }

    public string[] AllowedForRedirectionHosts { get; set; }

    public ThemeSettingsDto Theme { get; set; }

    public abstract WebInterfaceConfigurationType Type { get; }

    /// <summary>
    /// Copies the shared fields. It dereferences AutoLogon, Logo, SignInPageCustomization,
    /// SignInUsernameSettings and AdvancedParameters, so each must be non-null.
    /// </summary>
    protected virtual void InitFrom(WebInterfaceConfigurationBase configBase)
    {
        if (configBase == null)
        {
            throw new ArgumentNullException(nameof(configBase));
        }

        this.Name = configBase.Name;
        this.DisplayName = configBase.DisplayName;
        this.SignIn = new ()
        {
            AutoLogon = configBase.AutoLogon.LogonType,
            Totp = configBase.AutoLogon.TotpSettings,
        };
        // The URL is set only when logo bytes exist. For a configuration named HelpDesk it becomes
        // "api/configurations/HelpDesk/logo".
        this.Logo = new ()
        {
            Enabled = configBase.Logo.LogoEnabled,
            Url = configBase.Logo.LogoBytes.IsNullOrEmpty() ? null : $"api/configurations/{configBase.Name}/logo",
        };
        this.Colors = configBase.Colors;
        this.HelpAndSupport = configBase.HelpAndSupportLinks;

        // Each HTML part is sent only when its enabled flag is on; otherwise it is null.
        this.PreAuth = new ()
        {
            TopPartHtml = configBase.SignInPageCustomization.TopPartHtmlEnabled ? configBase.SignInPageCustomization.TopPartHtml : null,
            BottomPartHtml = configBase.SignInPageCustomization.BottomPartHtmlEnabled ? configBase.SignInPageCustomization.BottomPartHtml : null,
            HelpSupport = configBase.SignInPageCustomization.HelpSupportLinksEnabled,
            Languages = configBase.SignInPageCustomization.LanguageSelectionEnabled,
            Username = CreateUsernameSettings(configBase.SignInUsernameSettings),
        };

        this.RequestSigningEnabled = configBase.AdvancedParameters.RequestSigningEnabled;

        this.AllowedForRedirectionHosts = configBase.AdvancedParameters.AllowedForRedirectionHosts;
    }

    /// <summary>
    /// CustomAllowed is true when any username properties exist. DomainlessAllowed needs both the
    /// flag and a non-null default domain. ExampleText stays null unless it is enabled.
    /// </summary>
    private static PreAuthUsernameSettingsDto CreateUsernameSettings(SignInUsernameSettingsDto source)
    {
        var dto = new PreAuthUsernameSettingsDto
        {
            CustomAllowed = !source.UsernameProperties.IsNullOrEmpty(),
            DomainlessAllowed = source.DefaultDomainEnabled && source.DefaultDomain != null,
            RememberEnabled = source.RememberUsername,
        };

        if (source.ExampleTextEnabled)
        {
            dto.ExampleText = source.ExampleText;
        }

        return dto;
    }
}


/// <summary>
/// Bootstrap payload for a regular web interface configuration.
/// </summary>
public class BootstrapWebInterfaceConfigurationDto : BootstrapWebInterfaceConfigurationBaseDto
{
    public Guid Id { get; set; }

    public int Priority { get; set; }

    public bool Search { get; set; }

    public bool Home { get; set; }

    public ComponentsSettingsDto Components { get; set; }

    public BrowseDirectorySettingsDto BrowseDirectory { get; set; }

    public QuickSelectFilterSettingsDto QuickSelectAndFilter { get; set; }

    public PageFooterSettingsDto PageFooter { get; set; }

    public HomePageHeaderSettingsDto HomePageHeader { get; set; }

    public bool HasEnabledActions { get; set; }

    public BootstrapReportSettingsDto Reports { get; set; }

    public bool UseMyPropertiesPageAsDefault { get; set; }

    public bool RestrictAccessForAllUsers { get; set; }

    public FormsAndViewsSettingsDto FormsAndViews { get; set; }

    public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.WebInterface;

    /// <summary>
    /// Casts to WebInterfaceConfiguration, so other configuration types throw. ExecutionLog and
    /// Theme come straight from the configuration, unlike the fixed values used for common sign-in.
    /// </summary>
    protected override void InitFrom(WebInterfaceConfigurationBase configBase)
    {
        ExceptionHelper.ThrowIfNull(configBase, nameof(configBase));
        base.InitFrom(configBase);

        var webUiConfiguration = (WebInterfaceConfiguration)configBase;

        this.Id = webUiConfiguration.Id;
        this.Priority = webUiConfiguration.Priority;
        this.Search = webUiConfiguration.SearchEnabled;
        this.Home = webUiConfiguration.HomePageEnabled;
        this.Components = webUiConfiguration.Components;
        // Combines four separate configuration sections into one browsing object.
        this.BrowseDirectory = new ()
        {
            AccountPasswordStatuses = webUiConfiguration.AccountAndPasswordStatuses,
            Navigation = webUiConfiguration.Navigation,
            ObjectTypes = webUiConfiguration.BrowsingFilter.ObjectTypes,
            Columns = webUiConfiguration.Columns,
        };
        this.QuickSelectAndFilter = webUiConfiguration.QuickSelectAndFilter;
        this.ExecutionLog = webUiConfiguration.ExecutionLog;
        this.PageFooter = webUiConfiguration.PageFooter;
        this.HomePageHeader = webUiConfiguration.HomePageHeader;
        // Reduces the full actions settings to one flag the client can check.
        this.HasEnabledActions = DetermineHasEnabledActions(webUiConfiguration.Actions);
        this.Reports = new ()
        {
            Enabled = webUiConfiguration.ReportsEnabled,
            Overviews = webUiConfiguration.Reports.Overviews,
            Reports = webUiConfiguration.Reports.Reports,
            ScheduledReports = webUiConfiguration.Reports.ScheduledReports,
            RecentReports = webUiConfiguration.Reports.RecentReports,
            SelfScheduling = webUiConfiguration.Reports.SelfScheduling,
            PinnedReports = webUiConfiguration.Reports.PinnedReports,
        };
        this.UseMyPropertiesPageAsDefault = configBase.AdvancedParameters.UseMyPropertiesPageAsDefault;
        this.RestrictAccessForAllUsers = DetermineRestrictAccessForAllUsers(webUiConfiguration.AccessControlForUsers);
        this.Theme = webUiConfiguration.Theme;

        // The period is set only when idle sign-out is enabled and has a value. Otherwise
        // SignOutIdlePeriod keeps its default of 0, because the base does not set it.
        if (webUiConfiguration.IdleSignOut.Enabled)
        {
            if (webUiConfiguration.IdleSignOut.IdlePeriod.HasValue)
            {
                this.SignOutIdlePeriod = webUiConfiguration.IdleSignOut.IdlePeriod.Value;
            }
        }

        this.FormsAndViews = webUiConfiguration.FormsAndViews;
    }

    /// <summary>
    /// No null check is needed here, because InitFrom throws on a null configuration.
    /// </summary>
    public static BootstrapWebInterfaceConfigurationDto Create(WebInterfaceConfiguration configuration)
    {
        var dto = new BootstrapWebInterfaceConfigurationDto();
        dto.InitFrom(configuration);
        return dto;
    }

    /// <summary>
    /// Returns true at the first enabled action, top-level or inside any group. Null action lists
    /// are skipped. If no action is enabled, either approvals flag still makes it true. For
    /// example, with every action disabled and MyRequestsEnabled on, the result is true.
    /// ApprovalsSettings must be non-null.
    /// </summary>
    private static bool DetermineHasEnabledActions(ActionsSettingsDto settings)
    {
        if (settings.Actions != null)
        {
            if (settings.Actions.Any(x => x.Enabled))
            {
                return true;
            }
        }

        if (settings.Groups != null)
        {
            foreach (ActionGroupDto group in settings.Groups)
            {
                if (group.Actions != null)
                {
                    if (group.Actions.Any(x => x.Enabled))
                    {
                        return true;
                    }
                }
            }
        }

        return settings.ApprovalsSettings.MyApprovalsEnabled || settings.ApprovalsSettings.MyRequestsEnabled;
    }

    /// <summary>
    /// Same rule the request handler uses to deny all users: AllowSpecific with a null or empty
    /// list gives true, and every other type gives false.
    /// </summary>
    private static bool DetermineRestrictAccessForAllUsers(AccessControlSettingsDto accessControlSettings)
    {
        if (accessControlSettings.Type == AccessControlType.AllowSpecific
            && accessControlSettings.AllowedSpecificItems.IsNullOrEmpty())
        {
            return true;
        }

        return false;
    }
}
