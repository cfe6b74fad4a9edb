/*
 * Panel for one operation, with optional icon info, icon visibility and its configuration
 * parameters element.
 */
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IOperationPanel

	public interface IOperationPanel : IPanel
	{
		bool IsIconVisible { get; set; }
		OperationIconInfo? IconInfo { get; set; }
		OperationParametersBaseElement ConfigurationParameters { get; set; }
	}

	#endregion
}
