using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// Represents a single operation panel that encapsulates an operation UI and
	/// provides interaction with a target object. An operation panel can be
	/// embedded to <see cref="IAdditionalOperationsPanel"/>
	/// along with other operation panels.
	/// </summary>
	public interface IAdditionalOperationPanel : ITargetDirectoryObjectView, IOperationPanel
	{
		/// <summary>
		/// Gets a serverside UI element that contains
		/// the main UI for the operation.
		/// </summary>
		IControl MainControl { get; }
	}
}
