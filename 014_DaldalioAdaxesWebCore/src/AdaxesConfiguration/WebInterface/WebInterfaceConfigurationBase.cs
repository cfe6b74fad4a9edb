using System.Globalization;
using System.Text.Json;

using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

/// <summary>
/// Represents settings of a Web interface application.
/// </summary>
public abstract class WebInterfaceConfigurationBase
{
    readonly string name;
    readonly string initialBuiltInId;
    readonly bool enabled;
    SignInUsernameSettingsDto signInUsernameSettings;
    SignInPageCustomizationDto signInPageCustomization;

    readonly AccessControlForServersSettingsDto accessControlForWebServers;

    readonly LogoSettingsDto logo;
    readonly FaviconSettingsDto favicon;
    readonly ColorsSettingsDto colors;
    HelpSupportLinkSettingsDto helpAndSupportLinks;
    readonly AdvancedParametersDto advancedParameters;

    // Represents the effective set of translations used by this configuration.
    readonly TranslationCollection translations;

    long configurationHash;

    // Information about the directory objects referenced in this configuration, keyed by object.
    readonly Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects;

    /// <summary>
    /// Gets Web interface configuration type.
    /// </summary>
    public abstract WebInterfaceConfigurationType Type { get; }
    /// <summary>
    /// Gets the display name of the configuration.
    /// </summary>
    public abstract string DisplayName { get; }

    /// <summary>
    /// Initializes new instance of the <see cref="WebInterfaceConfigurationBase"/> class.
    /// </summary>
    /// <param name="dto">Base configuration DTO.</param>
    /// <param name="embeddedTranslations">Translations embedded in the service.</param>
    /// <param name="initialBuiltInId">Initial undetermined built-in configuration id.</param>
    protected WebInterfaceConfigurationBase(WebInterfaceConfigurationDtoBase dto, TranslationCollection embeddedTranslations, string initialBuiltInId)
    {
        if (dto == null)
            throw new ArgumentNullException(nameof(dto));
        if (embeddedTranslations == null)
            throw new ArgumentNullException(nameof(embeddedTranslations));

        // Empty is rejected as well as null, so every instance has a non-empty Name for
        // IsRestApiApp and the change hash.
        if (string.IsNullOrEmpty(dto.Name))
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorFieldCannotBeEmpty, nameof(dto.Name)), nameof(dto));

        // Overrides are merged before any other field is set, so the filter passed here sees a
        // partly built object; an override that reads instance state gets defaults, not the DTO
        // values. The base filter keeps every item.
        translations = embeddedTranslations.ApplyOverrides(dto.Translations, IsResourceItemUsedByConfiguration);

        name = dto.Name;
        this.initialBuiltInId = initialBuiltInId;

        // A missing Enabled flag means the portal is treated as disabled.
        enabled = dto.Enabled ?? false;

        // A missing auto-logon block becomes an explicit None type rather than null, so readers
        // need no null check.
        autoLogon = dto.AutoLogon ?? new AutoLogonSettingsDto { LogonType = AutoLogonType.Disabled };
        bruteForceProtection = dto.BruteForceProtection ?? new BruteForceProtectionSettingsDto();

        signInUsernameSettings = dto.SignInUsernameSettings ?? new SignInUsernameSettingsDto();
        // Without stored customization, both HTML parts are off and help links and language
        // selection are on.
        signInPageCustomization = dto.SignInPageCustomization ?? new SignInPageCustomizationDto
        {
            TopPartHtmlEnabled = false,
            TopPartHtml = null,
            BottomPartHtmlEnabled = false,
            BottomPartHtml = null,
            HelpSupportLinksEnabled = true,
            LanguageSelectionEnabled = true
        };

        // When no access control is stored, the default has type AllowAll and no allow or deny lists.
        if (dto.AccessControlForWebServers != null)
        {
            accessControlForWebServers = dto.AccessControlForWebServers;
        }
        else
        {
            accessControlForWebServers = new AccessControlForServersSettingsDto
            {
                Type = AccessControlType.AllowAll,
                AllowedSpecificItems = null,
                DeniedSpecificItems = null
            };
        }

        logo = dto.Logo ?? new LogoSettingsDto();
        favicon = dto.Favicon ?? new FaviconSettingsDto();
        colors = dto.Colors ?? new ColorsSettingsDto();

        // Both links are created empty so consumers can read HelpLink and SupportLink without
        // checking for null.
        helpAndSupportLinks = dto.HelpAndSupportLinks ?? new HelpSupportLinkSettingsDto
        {
            HelpLink = new LinkElementSettingsDto(),
            SupportLink = new LinkElementSettingsDto()
        };

        // A null parameter list is wrapped as an empty array, so AdvancedParameters is never null.
        advancedParameters = new AdvancedParametersDto(dto.AdvancedParameters ?? Array.Empty<AdvancedParameterDto>());

        // Unlike the other settings, this is taken as is with no default, so ReferencedObjects can
        // be null.
        referencedObjects = dto.ReferencedObjects;
    }

    /// <summary>
    /// Gets configuration name.
    /// </summary>
    public string Name => name;
    /// <summary>
    /// Gets initial built-in ID.
    /// </summary>
    public string InitialBuiltInId => initialBuiltInId;
    /// <summary>
    /// Gets value indicating whether the application is enabled.
    /// </summary>
    public bool Enabled => enabled;

    #region Sign in

    AutoLogonSettingsDto autoLogon;
    /// <summary>
    /// Gets settings for Auto Login.
    /// </summary>
    public AutoLogonSettingsDto AutoLogon
    {
        get => autoLogon;
        set => autoLogon = value;
    }

    BruteForceProtectionSettingsDto bruteForceProtection;
    /// <summary>
    /// Gets Brute force protection settings.
    /// </summary>
    public BruteForceProtectionSettingsDto BruteForceProtection
    {
        get => bruteForceProtection;
        set => bruteForceProtection = value;
    }

    /// <summary>
    /// Gets settings for Username.
    /// </summary>
    public SignInUsernameSettingsDto SignInUsernameSettings
    {
        get => signInUsernameSettings;
        set => signInUsernameSettings = value;
    }

    /// <summary>
    /// Gets setting for Sign in page customization.
    /// </summary>
    public SignInPageCustomizationDto SignInPageCustomization
    {
        get => signInPageCustomization;
        set => signInPageCustomization = value;
    }

    #endregion Sign in

    #region Services

    /// <summary>
    /// Gets settings for access control for Web server.
    /// </summary>
    public AccessControlForServersSettingsDto AccessControlForWebServers => accessControlForWebServers;

    #endregion Services

    #region Top-level elements

    /// <summary>
    /// Gets settings for Logo.
    /// </summary>
    public LogoSettingsDto Logo => logo;
    /// <summary>
    /// Gets settings for Favicon.
    /// </summary>
    public FaviconSettingsDto Favicon => favicon;
    /// <summary>
    /// Gets settings for Colors.
    /// </summary>
    public ColorsSettingsDto Colors => colors;
    /// <summary>
    /// Gets settings for Help/support links.
    /// </summary>
    public HelpSupportLinkSettingsDto HelpAndSupportLinks
    {
        get => helpAndSupportLinks;
        set => helpAndSupportLinks = value;
    }

    /// <summary>
    /// Gets object with information of advanced parameters for the Client applications.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public AdvancedParametersDto AdvancedParameters => advancedParameters;

    /// <summary>
    /// Gets all defined parameters for the Client applications.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("advancedParameters")]
    public AdvancedParameterDto[] AdvancedParametersArray => advancedParameters.GetAllParameters();

    #endregion Top-level elements

    /// <summary>
    /// Gets set of translations used by configuration.
    /// </summary>
    public TranslationCollection Translations => translations;

    /// <summary>
    /// Gets hash of configuration.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public long ConfigurationHash => configurationHash;

    /// <summary>
    /// Gets enumerator over object references.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> ReferencedObjects => referencedObjects;

    /// <summary>
    /// Calculates the hash of configuration and saves result.
    /// </summary>
    public void CalculateConfigurationHash()
    {
        // The runtime type is passed so that properties of the derived class count in the hash;
        // JsonIgnore members, including this hash and the referenced objects, are left out. Any
        // change to serialized properties or their order changes the hash.
        var configString = JsonSerializer.Serialize(this, GetType());
        // The hash is stored and not refreshed by setters; it holds until this method runs again
        // after a change.
        configurationHash = Fnv64.GetHash(configString);
    }

    /// <summary>
    /// Returns display name for Web interface of built-in type.
    /// </summary>
    /// <param name="configurationId">Web interface configuration ID.</param>
    /// <returns>Display name.</returns>
    public static string? GetWebInterfaceDefaultDisplayName(Guid configurationId)
    {
        // Each built-in portal has two IDs, the configuration ID and the built-in ID, and both map
        // to the same display name.
        if (configurationId == WebInterfaceConstants.AdminConfigurationId
            || configurationId == WebInterfaceConstants.AdminBuiltInConfigurationId)
        {
            return Strings.AdminDisplayName;
        }

        if (configurationId == WebInterfaceConstants.HelpDeskConfigurationId
            || configurationId == WebInterfaceConstants.HelpDeskBuiltInConfigurationId)
        {
            return Strings.HelpDeskDisplayName;
        }

        if (configurationId == WebInterfaceConstants.SelfServiceConfigurationId
            || configurationId == WebInterfaceConstants.SelfServiceBuiltInConfigurationId)
        {
            return Strings.SelfServiceDisplayName;
        }

        // Null means the ID is not a built-in portal, and callers must supply a name themselves.
        return null;
    }

    /// <summary>
    /// Determines whether the given configuration uses a translation item of some configuration element.
    /// </summary>
    /// <param name="resourceKey">Translation item name.</param>
    /// <returns>True if item is used, otherwise false.</returns>
    protected virtual bool IsResourceItemUsedByConfiguration(string resourceKey)
    {
        // Derived classes can return false to drop overrides for items they do not use.
        return true;
    }
}
