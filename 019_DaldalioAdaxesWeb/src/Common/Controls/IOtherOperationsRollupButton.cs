/*
 * Rollup button holding a collection of operation panels.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IOtherOperationsRollupButton

	public interface IOtherOperationsRollupButton : IRollupButton
	{
		IOperationPanelCollection OperationPanels { get; }
	}

	#endregion
}
