/*
 * Byte-backed run mode; Console is 0, so an unset value means Console.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    internal enum RunMode : byte
    {
        Console = 0,
        Gui = 1,
    }
}
