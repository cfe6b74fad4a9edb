using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents SPML schema for a connection target.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F29D7B43-2647-4c7c-8E60-D96838AE3188")]
    public interface IAdmSpmlSchema
    {
        /// <summary>
        /// Gets the collection of object classes defined by the target schema.
        /// </summary>
        IADsCollection ObjectClasses
        {
            // Items are object classes; callers look them up by name.
            get;
        }
    }
}
