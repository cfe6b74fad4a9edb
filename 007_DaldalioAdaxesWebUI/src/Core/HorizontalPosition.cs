/*
 * Horizontal placement: left, center or right.
 */
namespace Daldalio.Adaxes.Web.UI.Core
{
    public enum HorizontalPosition
    {
        Left,
        Center,
        Right,
    }
}
