namespace Daldalio.Adaxes.Web.UI.Common
{
	/// <summary>
	/// Defines vertical positions.
	/// </summary>
 	public enum VerticalPosition
	{
		/// <summary>
		/// Ordered top to bottom.
		/// </summary>
		Top,
		Middle,
		Bottom
	}
}
