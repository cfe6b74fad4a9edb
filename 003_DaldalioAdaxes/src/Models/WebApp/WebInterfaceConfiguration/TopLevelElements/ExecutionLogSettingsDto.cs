namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Execution log settings.</summary>
public class ExecutionLogSettingsDto
{
    /// <summary>Gets or sets execution log display mode.</summary>
    public ExecutionLogDisplayMode DisplayMode { get; set; }

    /// <summary>Gets or sets execution log expand mode for requests.</summary>
    public ExecutionLogExpandMode ExpandMode { get; set; }
}
