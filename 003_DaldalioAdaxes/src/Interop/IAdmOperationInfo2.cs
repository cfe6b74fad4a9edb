using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// Adds the affected object and whether the operation did nothing.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmOperationInfo2 : IAdmOperationInfo
    {
        /// <summary>
        /// The ADsPath of the object the operation affected.
        /// </summary>
        string AffectedObjectAdsPath { get; }

        /// <summary>
        /// True when the operation had nothing to do.
        /// </summary>
        bool Noop { get; set; }

        void PingIAdmOperationInfo2();
    }
}
