/*
 * Directory property types with explicit values; 1 to 13 run in sequence after Unknown = 0, while
 * SecuritySensitive stands apart at 100.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryPropertyType
    {
        Unknown = 0,
        DnString = 1,
        CaseExactString = 2,
        CaseIgnoreString = 3,
        PrintableString = 4,
        NumericString = 5,
        Boolean = 6,
        Integer = 7,
        OctetString = 8,
        UtcTime = 9,
        LargeInteger = 10,
        SecurityDescriptor = 11,
        DnWithBinary = 12,
        DnWithString = 13,
        SecuritySensitive = 100,
    }
}
