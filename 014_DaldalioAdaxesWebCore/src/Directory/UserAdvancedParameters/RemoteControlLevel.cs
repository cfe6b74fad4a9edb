/*
 * Remote control level: view only or full control.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public enum RemoteControlLevel
    {
        ViewOnly,
        FullControl,
    }
}
