using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The mobile devices of a mailbox.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMobileDeviceCollection
    {
        int Count { get; }

        /// <summary>
        /// Index runs from zero to Count minus one.
        /// </summary>
        IAdmExchangeMobileDevice GetItemByIndex(int indexArg);

        /// <summary>
        /// Problems met while the devices were read.
        /// </summary>
        string[] GetWarnings();
    }
}
