namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Resources;

	public class DirectoryObjectViewerPresenter : DirectoryObjectControlPresenter
	{
		public DirectoryObjectViewerPresenter(IDirectoryObjectControl view)
			: base(view)
		{
		}

		/// <summary>
		/// A null target means the object was deleted or could not be bound, so an error is shown
		/// and the control is hidden instead of rendering empty data.
		/// </summary>
		protected override void LoadView()
		{
			base.LoadView();

			// In the case the object may be removed from before the start of the AD changes monitoring 
			// or the bound object is null because of another error
			if (View.TargetObject == null)
			{
				OperationResult operationResult = new OperationResult(Strings.ObjectUnavailable, OperationResultType.Error);
				View.Page.DisplayResult(operationResult);
				View.Visible = false;
			}
		}
	}
}
