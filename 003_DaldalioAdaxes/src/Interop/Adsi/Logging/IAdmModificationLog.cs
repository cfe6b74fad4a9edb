using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// The log of operations performed on one directory object, for a range of dates.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmModificationLog
    {
        DateTime StartDateTime { get; set; }

        DateTime EndDateTime { get; set; }

        IAdmLog Log { get; }
    }
}
