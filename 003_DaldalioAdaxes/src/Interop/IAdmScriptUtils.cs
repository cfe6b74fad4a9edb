using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// Helpers for scripts.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmScriptUtils
    {
        /// <summary>
        /// Converts a property value to a form scripts can use.
        /// </summary>
        object ToScriptable([In] object valueArg);
    }
}
