namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Positioning mode for collapsible panel.
	/// </summary>
	public enum PositioningMode
	{
		/// <summary>
		/// Absolute positioning: the control to be positioned/centered is absolutely positioned relative to its closest [non-statically] positioned parent element;
		/// </summary>
		Absolute = 0,
		/// <summary>
		/// Automatic centering: the control to be centered is first “totally removed from the page” (set to absolute positioning and moved far off to the left), 
		/// then the proper offsets are immediately set for it in order for it to be correctly centered within the boundaries 
		/// of its closest [non-statically] positioned parent element.
		/// </summary>
		Center = 1,
		/// <summary>
		/// Bottom-left corner: the bottom-left corner of the control is placed 
		/// in the bottom-left corner of the control that it’s attached to, 
		/// the left and/or bottom adjustments serving to move the control relative to its attachment point;
		/// </summary>
		BottomLeft = 2,
		/// <summary>
		/// Bottom-right corner: the bottom-right corner of the control is placed 
		/// in the bottom-right corner of the control that it’s attached to, 
		/// the right and/or bottom adjustments serving to move the control relative to its attachment point.
		/// </summary>
		BottomRight = 3,
		/// <summary>
		/// The top corners presumably mirror the bottom ones, attaching by the top-left or
		/// top-right corner of the attached control.
		/// </summary>
		TopLeft = 4,
		/// <summary>
		/// Explicit numbers keep each mode's value stable, so reordering the members does not
		/// change stored or scripted values.
		/// </summary>
		TopRight = 5
	}
}
