/*
 * Exposes a component's version as four read-only integer parts on a dual COM interface, so both
 * scripts and typed callers can read it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Represents version of any component.
    /// </summary>
    [ComVisible(true)]
    [Guid("2E43383C-5269-5FDA-BD51-DEBA58EF6721")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmVersion
    {
        int Build { get; }

        int Major { get; }

        int Minor { get; }

        int Revision { get; }
    }
}
