using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents a SPML 2.0 capability.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("0C06D3C8-510C-4a35-8F1D-B7A64C031541")]
    public interface IAdmSpmlCapability
    {
        /// <summary>
        ///     Gets the URI of a SPML capability.
        /// </summary>
        string Uri
        {
            // Used as the key when capabilities are exposed as a collection.
            get;
        }
        
        /// <summary>
        ///     Gets the code of a known SPML capability.
        /// </summary>
        ADM_SPMLCAPABILITYCODE_ENUM Code
        {
            // Used as the key for lookups and for uniqueness within an object class.
            get;
        }
    }
}
