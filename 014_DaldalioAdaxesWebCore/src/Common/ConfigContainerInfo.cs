/*
 * Describes a configuration container by alias, directory path and GUID, and turns it into a DTO
 * whose display name comes from localized resources. SupportedAliases lists the aliases that the
 * display-name switch maps. An alias outside that switch makes GetDisplayName, and therefore
 * ToDto, throw NotSupportedException.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.Common;

/// <summary>Information about the configuration container.</summary>
public class ConfigContainerInfo
{
    /// <summary>Container alias.</summary>
    public string Alias { get; set; } = default!;

    /// <summary>Path to container.</summary>
    public AdsPath Path { get; set; } = default!;

    /// <summary>Container GUID.</summary>
    public Guid Guid { get; set; }

    /// <summary>
    /// The list of supported configuration containers.
    /// </summary>
    public static string[] SupportedAliases =
    [
        "BusinessUnits",
        "Reports",
        "ReportOverviews",
        "ReportSchedule",
        "CustomCommands",
        "AccessControlRoles",
        "BusinessRules",
        "PropertyPatterns",
        "ScheduledTasks",
        "PasswordSelfServicePolicies",
        "CloudServicesO365",
        "WebUIConfigurationContainer",
        "ManagedDomains",
        "ClientAppsContainer"
    ];

    /// <summary>
    /// Copies only the distinguished name out of Path. Path is declared non-null but starts as null
    /// through default!, so it must be set before this call, or reading Path.DN throws
    /// NullReferenceException.
    /// </summary>
    public ConfigContainerInfoDto ToDto(IResourceProvider resourceProvider)
    {
        return new ConfigContainerInfoDto
        {
            Alias = Alias,
            DN = Path.DN,
            Guid = Guid,
            DisplayName = GetDisplayName(Alias, resourceProvider)
        };
    }

    /// <summary>
    /// The match is exact and case-sensitive, so "reports" falls to the default arm and throws.
    /// "CloudServicesO365" returns fixed text with no resource lookup.
    /// "WebUIConfigurationContainer" and "ClientAppsContainer" share one resource key, so both show
    /// the same name. An alias added to SupportedAliases needs a matching arm here.
    /// </summary>
    public static string GetDisplayName(string alias, IResourceProvider resourceProvider)
    {
        return alias switch
        {
            "BusinessUnits" => resourceProvider.GetString("Directory.BusinessUnits"),
            "Reports" => resourceProvider.GetString("Common.Reports"),
            "ReportOverviews" => resourceProvider.GetString("Common.Overview"),
            "ReportSchedule" => resourceProvider.GetString("Common.Schedule"),
            "CustomCommands" => resourceProvider.GetString("Common.CustomCommands_Srv"),
            "AccessControlRoles" => resourceProvider.GetString("Directory.TypeRoles"),
            "BusinessRules" => resourceProvider.GetString("Directory.TypeBusinessRules"),
            "PropertyPatterns" => resourceProvider.GetString("Admc.PropertyPatterns"),
            "ScheduledTasks" => resourceProvider.GetString("Admc.ScheduledTasks"),
            "PasswordSelfServicePolicies" => resourceProvider.GetString("Directory.Policies"),
            "CloudServicesO365" => "Microsoft 365",
            "WebUIConfigurationContainer" or "ClientAppsContainer" => resourceProvider.GetString("Directory.TypeWebUiTypeConfiguration"),
            "ManagedDomains" => resourceProvider.GetString("Directory.TypeManagedDomains"),
            _ => throw new NotSupportedException()
        };
    }
}
