/*
 * Adds, on top of the earlier aggregate answers, whether the current user may restore any deleted
 * object of the queried types.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// Adds restoring deleted objects.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAggregateAllowedOperationsInfo3 : IAdmAggregateAllowedOperationsInfo2
    {
        bool CanAnyDeletedObjectBeRestored();

        void PingIAdmAggregateAllowedOperationsInfo3();
    }
}
