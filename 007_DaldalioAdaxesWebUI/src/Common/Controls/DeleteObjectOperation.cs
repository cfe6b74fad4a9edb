namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	using global::Resources;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	
	/// <summary>
	/// Deletes objects selected in the grid view.
	/// </summary>
	public class DeleteObjectOperation : LinkGridViewOperation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteObjectOperation"/> class.
		/// </summary>
		public DeleteObjectOperation()
		{
			// Both texts come from resource classes, so the button label and the confirmation
			// prompt follow the current UI culture.
			Title = Strings.Delete;
			ConfirmationMessage = CommonStrings.ConfirmDeleteObjects;
		}

		/// <summary>
		/// Creates an executor for this operation.
		/// </summary>
		/// <returns>Operation executor.</returns>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			// A new executor is created on every call, so no state from an earlier deletion
			// carries over.
			return new DeleteObjectOperationExecutor();
		}
	}
}
