/*
 * Pairs a read-only parameter name with a value that can be read either as one object or as an
 * array.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface advanced parameter.
    /// </summary>
    [ComVisible(true)]
    [Guid("71319409-9771-57DF-B9E6-7499D5F1F5C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAdvancedParameter
    {
        string Name { get; }

        object[] Values { get; set; }

        /// <summary>
        /// Value and Values are separate properties, and the interface does not say how one
        /// reflects the other.
        /// </summary>
        object Value { get; set; }
    }
}
