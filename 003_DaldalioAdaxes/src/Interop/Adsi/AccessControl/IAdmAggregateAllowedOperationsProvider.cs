using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// Gives the operations the current user may perform on objects of given types.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAggregateAllowedOperationsProvider
    {
        /// <summary>
        /// Returns the operations allowed to the current user on objects of the given types.
        /// </summary>
        /// <param name="objectTypesArg">The object types (directory class names).</param>
        IAdmAggregateAllowedOperationsInfo GetCurrentUserAllowedOperationsInfo(string[] objectTypesArg);

        void PingIAdmAggregateAllowedOperationsProvider();
    }
}
