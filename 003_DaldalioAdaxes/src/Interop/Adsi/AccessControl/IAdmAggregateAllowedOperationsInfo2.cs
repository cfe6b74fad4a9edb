using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// Adds group membership and extended rights.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAggregateAllowedOperationsInfo2 : IAdmAggregateAllowedOperationsInfo
    {
        bool CanAnyObjectBeAddedAsMember();

        /// <summary>
        /// GUIDs of the extended rights granted, in the "D" form.
        /// </summary>
        string[] GetGrantedExtendedRights();

        void PingIAdmAggregateAllowedOperationsInfo2();
    }
}
