using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// The log of all operations, for a range of dates.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmGeneralLog
    {
        DateTime StartDateTime { get; set; }

        DateTime EndDateTime { get; set; }

        IAdmLog Log { get; }
    }
}
