using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// What the current user may do with objects of some types, taken over all the objects the permissions cover.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAggregateAllowedOperationsInfo
    {
        bool CanAnyObjectBeCreated();

        bool CanAnyObjectBeDeleted();

        bool CanAnyObjectBeMoved();

        bool CanAnyObjectBeRenamed();

        bool CanPropertyBeModified(string propertyNameArg);
    }
}
