using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Provide mean to change target objects list.
	/// </summary>
	public interface IMultipleDirectoryObjectControl : IView
	{
		/// <summary>
		/// Gets or sets the pending operation identifier.
		/// </summary>
		/// <remarks>
		/// The pending operation identifier group directory objects modification operation started
		/// asynchronously. Identifiers of process objects are stored in value
		/// of this property of the control that implements interface.
		/// </remarks>
		/// <value>The pending operation identifier.</value>
		int PendingOperationId { get; set; }

		/// <summary>
		/// Gets list of target objects.
		/// </summary>
		ReadOnlyCollection<DirectoryObjectInfo> TargetObjects { get; }

		/// <summary>
		/// Adds the required properties.
		/// </summary>
		/// <param name="requiredProperties">The required properties.</param>
		void AddRequiredProperties(HashSet<string> requiredProperties);

		/// <summary>
		/// Displays the pending operation panel.
		/// </summary>
		/// <param name="operationStatusText">The text is displayed on the pending operation panel.</param>
		void DisplayPendingOperationPanel(string operationStatusText);

		/// <summary>
		/// Displays the operation results.
		/// </summary>
		/// <param name="operations">The operations which results should be displayed.</param>
		void DisplayOperationResults(IList<OperationInfo> operations);

		/// <summary>
		/// Sets the target object.
		/// </summary>
		/// <param name="value">The value.</param>
		void SetTargetObject(IList<DirectoryObjectInfo> value);
	}
}
