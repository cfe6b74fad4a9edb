using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents a SPML schema attribute.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("8C44BE6E-9D3C-4443-B1BE-D020E73848C4")]
    public interface IAdmSpmlSchemaAttribute
    {
        /// <summary>
        ///     Gets the name of a schema attribute.
        /// </summary>
        string Name
        {
            // Used as the key for attributes within an object class.
            get;
        }
        
        /// <summary>
        ///     Gets the description of a schema attribute.
        /// </summary>
        string Description
        {
            get;
        }

        /// <summary>
        ///     Gets a value that indicates whether an attribute is 
        ///     multi-valued.
        /// </summary>
        bool MultiValued
        {
            get;
        }

        /// <summary>
        ///     Gets the data type of an attribute.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM Type
        {
            // A normalized type; UNKNOWN means the raw type did not map to a known type, so read
            // RawType as well.
            get;
        }

        /// <summary>
        ///     Gets the raw data type of an attribute.
        /// </summary>
        string RawType
        {
            // The type name as the provider declared it, kept as is.
            get;
        }                
    }
}
