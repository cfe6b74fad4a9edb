using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents a calendar permission set of an Exchange mailbox.
    /// </summary>
    [ComVisible(true),
    Guid("1348E1D8-6F1C-4821-9B16-D680FA79DC05"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeCalendarPermissionModificationCollection : IEnumerable
    {
        /// <summary>
        /// This is the number of queued modifications. It is the upper bound for indexArg in
        /// GetItem, whose valid range is 0 to Count - 1.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// True if on Save() the old values should be overridden, false otherwise.
        /// </summary>
        bool OverrideOldValues
        { get; set; }

        /// <summary>
        /// Each permission is queued with its own operation. The operation decides whether Save
        /// adds, changes or removes that entry.
        /// </summary>
        void Add(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmExchangeCalendarPermission permissionArg);
        void Clear();
        /// <summary>
        /// The operation of the entry is returned through operationArg, so one call yields both the
        /// permission and its operation.
        /// </summary>
        IAdmExchangeCalendarPermission GetItem(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg);
        /// <summary>
        /// This looks an entry up by its permission object, not by its index.
        /// </summary>
        ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmExchangeCalendarPermission permissionArg);
        /// <summary>
        /// This changes the queued operation of an entry that is already in the collection.
        /// </summary>
        void SetOperation(IAdmExchangeCalendarPermission permissionArg, ADS_PROPERTY_OPERATION_ENUM operationArg);
        void Remove(IAdmExchangeCalendarPermission permissionArg);
    }
}
