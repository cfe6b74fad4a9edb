/*
 * Declares a dual COM interface for the Web interface create operation. It adds to
 * IAdmWebUIOperation2 a flag and a list of object type names, which together set the object types
 * the operation covers.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface create operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("215FD845-D27E-5C12-BA42-A92640084B80")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICreateOperation : IAdmWebUIOperation2
    {
        /// <summary>
        /// Set together with SpecificObjectTypes below; the flag and the list are separate
        /// properties that callers read and write independently.
        /// </summary>
        bool AllObjectTypesEnabled { get; set; }

        /// <summary>
        /// Object types are given as plain strings, so the type system does not check their values.
        /// </summary>
        string[] SpecificObjectTypes { get; set; }
    }
}
