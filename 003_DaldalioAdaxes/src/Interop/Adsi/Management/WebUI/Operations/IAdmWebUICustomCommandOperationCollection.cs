/*
 * Declares the dual COM collection of custom command operations. New items come from Create, and
 * entries are addressed by string identifiers rather than by position.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface custom command operation collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("A30AD01F-D793-5476-BA77-0D1407D97722")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandOperationCollection
    {
        IEnumerator GetEnumerator();

        int Count { get; }

        /// <summary>
        /// The parameter is typed as object, so its declared type does not restrict it to
        /// IAdmWebUICustomCommandOperation.
        /// </summary>
        void Add(object item);

        void Clear();

        IAdmWebUICustomCommandOperation Create();

        /// <summary>
        /// Keyed by the custom command identifier, the same kind of value as
        /// IAdmWebUICustomCommandOperation.CustomCommandId.
        /// </summary>
        IAdmWebUICustomCommandOperation GetItem(string customCommandIdArg);

        /// <summary>
        /// Also keyed by a string, though the parameter is named as an operation identifier rather
        /// than a custom command identifier.
        /// </summary>
        void Remove(string operationIdArg);
    }
}
