namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents visual state of <see cref="ICopyObjectControl"/>.
	/// </summary>
	public enum CopyObjectControlState
	{
		/// <summary>
		/// If copying is on this state, user can select target container.
		/// </summary>
		SelectTargetContainerState = 0,
		/// <summary>
		/// If copying is on this state, user can modify object's attributes.
		/// </summary>
		FormViewState = 1
	}
}
