/*
 * Declares a read-only dual COM interface whose six string properties identify the account that
 * started a logged operation.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// The account that started a logged operation.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmInitiator
    {
        string AdsPath { get; }

        string Name { get; }

        string LogonComputer { get; }

        /// <summary>
        /// The SID and GUID are given as strings, not as binary values.
        /// </summary>
        string Sid { get; }

        string Guid { get; }

        string ObjectClass { get; }
    }
}
