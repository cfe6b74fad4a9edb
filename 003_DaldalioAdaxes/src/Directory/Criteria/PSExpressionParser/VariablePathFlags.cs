/*
 * Flags for variable path kinds; UnscopedVariableMask 0x006F is
 * Local|Script|Global|Private|Function|DriveQualified, leaving out Variable (0x0010) and
 * Unqualified (0x0080).
 */
using System;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    [Flags]
    internal enum VariablePathFlags
    {
        None                    = 0,
        Local                   = 0x0001,
        Script                  = 0x0002,
        Global                  = 0x0004,
        Private                 = 0x0008,
        Variable                = 0x0010,
        Function                = 0x0020,
        DriveQualified          = 0x0040,
        Unqualified             = 0x0080,
        UnscopedVariableMask    = 0x006F,
    }
}
