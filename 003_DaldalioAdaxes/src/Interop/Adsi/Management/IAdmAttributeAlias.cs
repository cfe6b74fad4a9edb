/*
 * Declares a dual COM interface that pairs one alias with a list of attribute names, the item type
 * that IAdmAttributeAliasesOps reads and writes.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Contains attribute alias definition.
    /// </summary>
    [ComVisible(true)]
    [Guid("78942AAA-D71D-5DA8-81DF-C2FD25ADCAF7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAttributeAlias
    {
        string AliasName { get; set; }

        /// <summary>
        /// Being an array, it lets one alias stand for several attributes.
        /// </summary>
        string[] AttributeNames { get; set; }
    }
}
