namespace Daldalio.Adaxes.Web.Core.ListItems
{
	using System;

	/// <summary>
	/// Describes the styles of a <see cref="ListItem"/>.
	/// </summary>
	[Flags]
	public enum ListItemFontStyles
	{
		/// <summary>
		/// Flags start at bit 1, so bit 0 is unused and Regular (zero) means no style bits set.
		/// </summary>
		Regular    = 0,
		Bold       = 1 << 1,
		Italic     = 1 << 2,
		StrikedOut = 1 << 3,
	}
}
