/*
 * Per-item display style holding text and background colors as strings and a font style value, all
 * settable.
 */
namespace Daldalio.Adaxes.Web.Core.ListItems
{
    /// <summary>
    /// Стиль отдельного элемента.
    /// </summary>
    public class ListItemStyle
	{
		public string TextColor { get; set; }
		public string BackgroundColor { get; set; }
		public ListItemFontStyles FontStyle { get; set; }
	}
}
