using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Operations settings.</summary>
public class OperationsSettingsDto
{
    /// <summary>Gets operations settings.</summary>
    public OperationDtoBase[] Operations { get; set; }

    /// <summary>Gets custom commands display settings.</summary>
    public CustomCommandsSettingsDto CustomCommands { get; set; }

    /// <summary>Gets operations display settings.</summary>
    public OperationsDisplayDataDto DisplayData { get; set; }
}
