/*
 * Names the three kinds of balloon message: information, warning and error.
 */
namespace Daldalio.Adaxes.Web.UI.Controls
{
    public enum BalloonMessageType
    {
        Information,
        Warning,
        Error,
    }
}
