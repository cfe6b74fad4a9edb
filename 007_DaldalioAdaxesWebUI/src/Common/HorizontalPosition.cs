namespace Daldalio.Adaxes.Web.UI.Common
{
	/// <summary>
	/// Defines horizontal positions.
	/// </summary>
 	public enum HorizontalPosition
	{
		/// <summary>
		/// Ordered left to right.
		/// </summary>
		Left,
		Center,
		Right
	}
}
