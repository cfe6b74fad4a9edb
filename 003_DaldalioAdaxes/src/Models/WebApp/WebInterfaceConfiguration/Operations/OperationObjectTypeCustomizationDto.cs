/*
 * Display mode of an operation for one object type name.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class OperationObjectTypeCustomizationDto
{
	public string ObjectType { get; set; }

	public OperationDisplayMode DisplayMode { get; set; }
}
