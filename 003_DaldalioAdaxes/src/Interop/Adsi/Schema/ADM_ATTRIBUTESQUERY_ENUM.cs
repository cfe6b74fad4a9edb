/*
 * Bit flags for an attribute query, combined with OR, each on its own bit.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Flags]
    public enum ADM_ATTRIBUTESQUERY_ENUM
    {
        /// <summary>
        /// EVERYTHING is zero, so OR-ing it in changes nothing and a bit test for it always
        /// succeeds. OPTIONAL | REQUIRED is 1 + 2 = 3.
        /// </summary>
        ADM_ATTRIBUTESQUERY_EVERYTHING = 0,
        ADM_ATTRIBUTESQUERY_OPTIONAL = 1,
        ADM_ATTRIBUTESQUERY_REQUIRED = 2,
        ADM_ATTRIBUTESQUERY_INCLUDE_SUPERIORS = 16, // 0x00000010
        ADM_ATTRIBUTESQUERY_RESPECT_CONTENT_RULE = 32, // 0x00000020
        ADM_ATTRIBUTESQUERY_TREAT_RDN_AS_REQUIRED = 64, // 0x00000040
        ADM_ATTRIBUTESQUERY_INCLUDE_ONLY_DEFAULT_UI_ATTRIBUTES = 256, // 0x00000100
        ADM_ATTRIBUTESQUERY_DO_NOT_INCLUDE_ADM_ATTRIBUTES = 512, // 0x00000200
        // No caller fixes its value: the next free bit.
        ADM_ATTRIBUTESQUERY_INCLUDE_ADM_CUSTOM_ATTRIBUTES = 1024, // 0x00000400
        ADM_ATTRIBUTESQUERY_RETURN_AS_GUID = 1073741824, // 0x40000000
        /// <summary>
        /// Shown as a negative number because 0x80000000 is the sign bit of the enum's int type;
        /// cast the value to uint to read it as 2147483648.
        /// </summary>
        ADM_ATTRIBUTESQUERY_RETURN_AS_OID = -2147483648, // 0x80000000
    }
}
