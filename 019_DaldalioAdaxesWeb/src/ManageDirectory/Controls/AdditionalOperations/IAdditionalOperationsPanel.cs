using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// Represents a collection of additional operations for a directory object.
	/// Panels that represent the embedded operations are divided into two lists.
	/// The main list (the first <see cref="IPanel"/> object) is always displayed,
	/// the second list (the second <see cref="IPanel"/> object) is visible
	/// after the "other operations" rollup button is pressed by a user.
	/// <see cref="IAdditionalOperationsPanel"/> can be embedded
	/// to a <see cref="IDirectoryObjectFormView"/> to provide the additional operations.
	/// </summary>
	public interface IAdditionalOperationsPanel : ITargetDirectoryObjectView
	{
		/// <summary>
		/// Gets a panel that represents the first operation list always visible on the form.
		/// </summary>
		IPanel MainOperationsPanel { get; }
		/// <summary>
		/// Gets a panel that represents the second operation list visible by means of
		/// the <i>Other operations</i> rollup button.
		/// </summary>
		IPanel OtherOperationsRollupButtonPanel { get; }
		/// <summary>
		/// Gets the embedded <i>Other operations</i> rollup button.
		/// </summary>
		IOtherOperationsRollupButton OtherOperationsRollupButton { get; }

		/// <summary>
		/// Creates an operation panel that represents an operation
		/// with the specified name. All created panels are automatically
		/// added either to the <see cref="MainOperationsPanel"/> or to the 
		/// <see cref="OtherOperationsRollupButtonPanel"/>, depending on the
		/// 'needsAssignment' operation parameter.
		/// </summary>
		/// <param name="operationName">An operation to create the panel for.</param>
		/// <returns>An operation panel.</returns>
		IAdditionalOperationPanel CreateOperationPanel(string operationName);
	}
}
