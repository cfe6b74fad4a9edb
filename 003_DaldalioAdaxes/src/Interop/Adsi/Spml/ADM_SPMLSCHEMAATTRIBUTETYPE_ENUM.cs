using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Identifies SPML attribute types.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_SPMLSCHEMAATTRIBUTETYPE_ENUM
    {
        /// <summary>
        ///     The attribute has an unknown type.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_UNKNOWN = 0,

        /// <summary>
        ///     The attribute has a string value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_STRING = 1,

        /// <summary>
        ///     The attribute has an integer value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_INTEGER = 2,

        /// <summary>
        ///     The attribute has a large integer value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_LARGEINTEGER = 3,

        /// <summary>
        ///     The attribute has a binary value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_BINARY = 4,

        /// <summary>
        ///     The attribute has a date/time value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_DATETIME = 5,

        /// <summary>
        ///     The attribute has a date value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_DATE = 6,

        /// <summary>
        ///     The attribute has a time value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_TIME = 7,

        /// <summary>
        ///     The attribute has a duration value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_DURATION = 8,

        /// <summary>
        ///     The attribute has a Boolean value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_BOOLEAN = 9,

        /// <summary>
        ///     The attribute has a byte value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_BYTE = 10,

        /// <summary>
        ///     The attribute has a decimal value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_DECIMAL = 11,

        /// <summary>
        ///     The attribute has a double value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_DOUBLE = 12,

        /// <summary>
        ///     The attribute has a floating value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_FLOAT = 13,

        /// <summary>
        ///     The attribute has a long value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_LONG = 14,

        /// <summary>
        ///     The attribute has a short value.
        /// </summary>
        ADM_SPMLSCHEMAATTRIBUTETYPE_SHORT = 15
    }
}
