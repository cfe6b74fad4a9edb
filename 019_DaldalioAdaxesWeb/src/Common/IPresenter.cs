namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Interface each Presenter in the MVP design pattern should support.
	/// Presenter is a class that is communicates user commands to model and
	/// updates view after model changing.
	/// </summary>
	public interface IPresenter
	{
		/// <summary>
		/// Determines whether any control state should be saved and loaded
		/// for this presenter.
		/// </summary>
		bool RequiredControlState { get; }

		/// <summary>
		/// Gets the view presenter has.
		/// </summary>
		IView View { get; }

		/// <summary>
		/// Loads the control state of the presenter.
		/// </summary>
		/// <param name="state">Specifies the state of the control.</param>
		void LoadControlState( object state );

		/// <summary>
		/// Saves the control state of the presenter.
		/// </summary>
		/// <returns>Returns the saved state of the control.</returns>
		object SaveControlState();
	}
}
