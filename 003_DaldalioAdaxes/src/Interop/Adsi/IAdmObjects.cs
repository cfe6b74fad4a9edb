using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// A read-only list of directory objects.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmObjects
    {
        int Count { get; }

        /// <summary>
        /// Index runs from zero to Count minus one.
        /// </summary>
        IAdmTop GetObject([In] int index);
    }
}
