/*
 * Operation display modes, from Hidden at 0 to ConfigurableByWorker at 3.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations
{
	public enum OperationDisplayMode // WI_OPERATIONDISPLAYMODE_ENUM
	{
		Hidden = 0,
		Visible,
		Other,
		ConfigurableByWorker,
	}
}
