/*
 * Vertical placement: top, middle or bottom.
 */
namespace Daldalio.Adaxes.Web.UI.Core
{
    public enum VerticalPosition
    {
        Top,
        Middle,
        Bottom,
    }
}
