/*
 * Names the four sides of a box: top, right, bottom and left.
 */
namespace Daldalio.Adaxes.Web.UI.Core
{
    public enum BoxSide
    {
        Top,
        Right,
        Bottom,
        Left,
    }
}
