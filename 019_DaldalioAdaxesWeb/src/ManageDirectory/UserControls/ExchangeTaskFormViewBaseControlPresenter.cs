namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using Daldalio.Adaxes.Web.ManageDirectory.Controls;

	/// <summary>
	/// Starts the operation when the form view raises Save.
	/// </summary>
	internal abstract class ExchangeTaskFormViewBaseControlPresenter : MultipleObjectControlPresenter
	{
		#region Private interface _IExchangeTaskFormViewBaseControl

		internal interface _IExchangeTaskFormViewBaseControl : IMultipleDirectoryObjectControl
		{
			IDirectoryObjectFormView FormView { get; }
		}

		#endregion

		#region Constructors

		protected ExchangeTaskFormViewBaseControlPresenter(_IExchangeTaskFormViewBaseControl view)
			:base(view)
		{
		}

		#endregion

		/// <summary>
		///		Initializes the view
		/// </summary>
		protected override void InitView()
		{
			base.InitView();
			// The handler is attached in InitView, so it is registered before the form raises Save
			// later in the page cycle.
			View.FormView.Save += FormView_Save;
		}

		/// <summary>
		///		Returns typed view link
		/// </summary>
		protected _IExchangeTaskFormViewBaseControl View
		{
			// View is shadowed here so derived presenters get the form view without casting.
			get { return (_IExchangeTaskFormViewBaseControl) base.View; }
		}
		

		/// <summary>
		///		Handles the <see cref="DirectoryObjectFormView.Save"/> event.
		/// </summary>
		/// <param name="sender">
		///		Event sender.
		/// </param>
		/// <param name="directoryObjectFormViewSaveEventArgs">
		///		Event arguments.
		/// </param>
		private void FormView_Save(object sender, DirectoryObjectFormViewSaveEventArgs directoryObjectFormViewSaveEventArgs)
		{
			PerformOperation();
		}
	}
}
