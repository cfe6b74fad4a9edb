/*
 * Public, COM-visible enum of message severities, numbered 0 to 2 explicitly.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    [ComVisible(true)]
    public enum MessageType
    {
        Error = 0,
        Warning = 1,
        Information = 2,
    }
}
