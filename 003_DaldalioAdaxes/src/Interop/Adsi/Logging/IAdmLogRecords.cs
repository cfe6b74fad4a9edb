using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// One page of log records.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLogRecords
    {
        int Count { get; }

        void Add([In] IAdmLogRecord record);

        /// <summary>
        /// Index runs from zero to Count minus one.
        /// </summary>
        IAdmLogRecord GetObject([In] int indx);
    }
}
