/*
 * Declares a dual COM interface that holds, for one attribute, a generic friendly name and
 * type-specific names; IAdmAttributeFriendlyNamesOps reads and writes arrays of it for each
 * language.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Attribute friendly names
    /// </summary>
    [ComVisible(true)]
    [Guid("3DB79402-371A-5815-AD6E-2C10E61D3DD9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAttributeFriendlyNames
    {
        string AttributeName { get; set; }

        string GenericFriendlyName { get; set; }

        IAdmTypeSpecificAttributeFriendlyName[] TypeSpecificFriendlyNames { get; set; }
    }
}
