using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Web interface components settings.</summary>
public class ComponentsSettingsDto
{
    /// <summary>Gets or sets a value indicating whether favorite folders are used.</summary>
    public bool FavoritesEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether clipboard is enabled.</summary>
    public bool BasketEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether password self-service is enabled.</summary>
    public bool PasswordSelfServiceEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether password self-service enrollment invitation is enabled.</summary>
    public bool? PasswordSelfServiceEnrollInvitationEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether users must provide self-service data.</summary>
    public bool? PasswordSelfServiceEnforceEnroll { get; set; }

    /// <summary>Gets or sets a value indicating password self-service enroll prompt frequency.</summary>
    public PasswordSelfServiceEnrollPromptFrequency? PromptUserToEnrollFrequency { get; set; }

    /// <summary>Gets or sets a value indicating whether approvals are enabled.</summary>
    public bool ApprovalsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether dropdown button for quick access to the approvals is shown on the request form page.</summary>
    public bool? ApprovalsDropdownEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether notification of service requests in progress is enabled.</summary>
    public bool ServiceNotificationsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My" menu is enabled.</summary>
    public bool MyMenuEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "Web Interface" menu item is enabled.</summary>
    public bool MyMenuWebUIEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Account" menu item is enabled.</summary>
    public bool MyMenuMyAccountEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Approvals" menu item is enabled.</summary>
    public bool MyMenuMyApprovalsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Requests" menu item is enabled.</summary>
    public bool MyMenuMyRequestsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "All Requests" menu item is enabled.</summary>
    public bool MyMenuAllRequestsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Managed Objects" menu item is enabled.</summary>
    public bool MyMenuMyManagedObjectsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Department" menu item is enabled.</summary>
    public bool MyMenuMyDepartmentEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Team" menu item is enabled.</summary>
    public bool MyMenuMyTeamEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Security" menu item is enabled.</summary>
    public bool MyMenuPssEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Security/Enroll" menu item is enabled.</summary>
    public bool MyMenuPssEnrollEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Security/Re-enroll" menu item is enabled.</summary>
    public bool MyMenuPssReenrollEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "My Security/Disenroll" menu item is enabled.</summary>
    public bool MyMenuPssDisenrollEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "Settings" menu item is enabled.</summary>
    public bool MyMenuSettingsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether "Sign Out" menu item is enabled.</summary>
    public bool MyMenuSignOutEnabled { get; set; }

    /// <summary>Gets or sets password self-service component settings.</summary>
    public PasswordSelfServiceComponentSettingsDto PasswordSelfServiceSettings { get; set; }

    /// <summary>Creates default settings.</summary>
    /// <returns>Settings with default values.</returns>
    public static ComponentsSettingsDto CreateDefault()
    {
        // Nullable switches are given concrete values here so a default configuration never leaves
        // them unset.
        return new ComponentsSettingsDto
        {
            FavoritesEnabled = false,
            BasketEnabled = false,
            ApprovalsEnabled = true,
            ApprovalsDropdownEnabled = true,
            PasswordSelfServiceEnabled = true,
            PasswordSelfServiceEnforceEnroll = false,
            PasswordSelfServiceEnrollInvitationEnabled = true,
            PromptUserToEnrollFrequency = PasswordSelfServiceEnrollPromptFrequency.EveryLogin,
            ServiceNotificationsEnabled = false,
            MyMenuEnabled = true,
            MyMenuWebUIEnabled = false,
            MyMenuMyAccountEnabled = true,
            MyMenuMyApprovalsEnabled = true,
            MyMenuMyRequestsEnabled = true,
            MyMenuAllRequestsEnabled = false,
            MyMenuMyManagedObjectsEnabled = true,
            MyMenuMyDepartmentEnabled = true,
            MyMenuMyTeamEnabled = true,
            MyMenuPssEnabled = false,
            MyMenuPssEnrollEnabled = true,
            MyMenuPssReenrollEnabled = true,
            MyMenuPssDisenrollEnabled = true,
            MyMenuSettingsEnabled = true,
            MyMenuSignOutEnabled = true,
            PasswordSelfServiceSettings = PasswordSelfServiceComponentSettingsDto.CreateDefault()
        };
    }
}
