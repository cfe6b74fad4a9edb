using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// Formats dates to strings for scripts.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmDateFormatter
    {
        /// <summary>
        /// Converts dateArg to string according to formatArg (see DateTime.ToString(string)).
        /// </summary>
        string ConvertToString(DateTime dateArg, string formatArg);
    }
}
