using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents an SPML schema object class.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("C67E202B-784D-470b-A6E2-6EBD068D7055")]
    public interface IAdmSpmlSchemaObjectClass
    {
        /// <summary>
        ///     Gets the name of an object class.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        ///     Gets the description of an object class.
        /// </summary>
        string Description
        {
            get;
        }

        /// <summary>
        ///     Gets a value that indicates whether this object class describes containers.
        /// </summary>
        bool IsContainer
        {
            get;
        }

        /// <summary>
        ///     Gets a collection of attributes defined by an object class.
        /// </summary>
        IADsCollection Attributes
        {
            // Each call may return a new snapshot; changes to it are not written back.
            get;
        }

        /// <summary>
        ///     Gets a collection of supported SPML capabilities.
        /// </summary>
        IADsCollection SupportedCapabilities
        {
            // Items are keyed by capability URI, not by code.
            get;
        }
        
        /// <summary>
        ///     Gets a value that indicates whether the specified attribute is required when creating an object of this class.
        /// </summary>
        /// <param name="attributeNameArg">Attribute name.</param>
        /// <returns>True if the attribute is required.</returns>
        bool IsAttributeRequired(string attributeNameArg);

        /// <summary>
        ///     Gets a value that indicates whether this SPML capability is supported by the objects of this class.
        /// </summary>
        /// <param name="capabilityCodeArg">Capability type code.</param>
        /// <returns>True if the specified capability is supported.</returns>
        bool IsCapabilitySupported(ADM_SPMLCAPABILITYCODE_ENUM capabilityCodeArg);
    }
}
