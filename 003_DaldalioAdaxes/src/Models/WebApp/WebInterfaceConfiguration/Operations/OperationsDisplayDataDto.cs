/*
 * Top-level container for the array of operation groups.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class OperationsDisplayDataDto
{
	public OperationGroupDto[] Groups { get; set; }
}
