namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

/// <summary>
/// Represents settings of custom commands.
/// </summary>
public class CustomCommandsSettingsDto
{
	public CustomCommandOperationDto[] Items { get; set; }

	public bool DefaultEnabledState { get; set; }
}
