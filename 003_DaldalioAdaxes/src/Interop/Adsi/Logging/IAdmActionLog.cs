using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// The log of the operations run by one command sender, for a range of dates.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmActionLog
    {
        DateTime StartDateTime { get; set; }

        DateTime EndDateTime { get; set; }

        string CommandSender { get; set; }

        IAdmLog Log { get; }
    }
}
