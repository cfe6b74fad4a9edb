namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>"My Approvals and Requests" settings.</summary>
public class MyApprovalsRequestsSettingsDto
{
    /// <summary>Gets or sets a value indicating whether feature is enabled.</summary>
    public bool MyApprovalsEnabled { get; set; }

    /// <summary>Gets or sets a value indicating whether feature is enabled.</summary>
    public bool MyRequestsEnabled { get; set; }
}
