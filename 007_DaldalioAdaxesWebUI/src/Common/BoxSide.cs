namespace Daldalio.Adaxes.Web.UI.Common
{
	/// <summary>
	/// Defines sides in rectangle.
	/// </summary>
	public enum BoxSide
	{
		/// <summary>
		/// Order is clockwise starting from the top.
		/// </summary>
		Top,
		Right,
		Bottom,
		Left
	}
}
