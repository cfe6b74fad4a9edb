/*
 * Bit flags for character classes in expression tokenizing; one character can carry several, so
 * traits are tested with bitwise AND. Defined bits run from 0x0002 to 0x0800, each a single bit; a
 * character that is both a decimal and a hex digit would carry Digit | HexDigit = 0x0080 | 0x0040
 * = 0x00C0.
 */
using System;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    [Flags]
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Whitespace", Justification = "This is the original PowerShell naming" )]
    internal enum CharTraits
    {
        None                                                = 0,
        IdentifierStart                                     = 0x0002,
        MultiplierStart                                     = 0x0004,
        TypeSuffix                                          = 0x0008,
        Whitespace                                          = 0x0010,
        Newline                                             = 0x0020,
        HexDigit                                            = 0x0040,
        Digit                                               = 0x0080,
        VarNameFirst                                        = 0x0100,
        ForceStartNewToken                                  = 0x0200,
        ForceStartNewAssemblyNameSpecToken                  = 0x0400,
        ForceStartNewTokenAfterNumber                       = 0x0800,
    }
}
