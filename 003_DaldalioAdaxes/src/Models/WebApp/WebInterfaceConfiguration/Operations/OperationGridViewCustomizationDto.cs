/*
 * Display mode of an operation for one grid view component.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class OperationGridViewCustomizationDto
{
	public GridViewComponent GridViewComponent { get; set; }

	public OperationDisplayMode DisplayMode { get; set; }
}
