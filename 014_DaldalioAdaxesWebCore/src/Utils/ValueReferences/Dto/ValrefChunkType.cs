namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto
{
    /// <summary>
    /// Enumeration of all possible types of <see cref="ValrefChunk"/>s.
    /// </summary>
    public enum ValrefChunkType
    {
        /// <summary>
        /// Each member takes its number from its position, so inserting or reordering entries
        /// shifts the value of every later member. Any code that stores or compares these as
        /// numbers would then break, so new kinds belong at the end.
        /// </summary>
        BoundaryCharOpen,             // Opening   boundary char (default is "%").
        BoundaryCharClose,            // Closing   boundary char (default is "%").
        EscapedBoundaryCharOpen,      // Escaped opening boundary char (for example, "\%").
        EscapedBoundaryCharClose,     // Escaped closing boundary char (for example, "\%").
        PropertyName,                 // Property name (mandatory).
        SeparatorLetterCase,          // Separator (":") between property name and letter case.
        LetterCase,                   // Letter case (one of "all-lower", "all-upper").
        SeparatorMaxChars,            // Separator (":") between property name and max chars.
        MaxChars,                     // Max chars to use.
        SeparatorPaddingChar,         // Separator (":") between property name and padding char.
        PaddingChar,                  // Padding char (for example, "0").
        SeparatorFormat,              // Separator (":") between property name and format.
        FormatPrefix,                 // Format prefix (mandatory), should be equal to "format".
        LetterCaseOrFormat,           // Letter-case or format (on of "all-lower", "all-upper", "format").
        DateFormat,                   // Format for DateTime.
        DateFormatBoundaryCharOpen,   // Boundary char for opening DateTime format (default is "(").
        DateFormatBoundaryCharClose,  // Boundary char for closing DateTime format (default is ")").
        SeparatorDateModification,    // Separator (":") between property name and date modification.
        DateModificationOperator,     // Operator (mandatory) for date modification (one of "+", "-").
        DateModificationValue,        // Integer value (mandatory) for date modification.
        DateModificationValueType,    // Type of date modification value (one of "s", "m", "h", "d", "M", "y").
        SeparatorTime,                // Separator (":") between date modification value type and time.
        DateModificationTime,         // Time (format is HH:mm[:ss[.ff]], for example "10:38:15.0").
        SeparatorTimeZone,            // Separator (":") between time and time zone.
        DateTimeZone,                 // Date time zone.
        SeparatorLetterCaseOrFormat,  // Separator (":") between property name and letter cases-or-format.
        EmailFormat,                  // Format for the email address
        EmailFormatBoundaryCharOpen,  // Surround char for opening email address format. Default is '('
        EmailFormatBoundaryCharClose, // Surround char for closing email address format. Default is ')'
        UsernameFormat,                 // Format for the username.
        UsernameFormatBoundaryCharOpen, // Surround char for opening username address format. Default is '('
        UsernameFormatBoundaryCharClose,// Surround char for closing username address format. Default is ')'
        /// <summary>
        /// The Dummy members sit between the username and DN kinds, so removing them would renumber
        /// DnFormat and its boundary chars.
        /// </summary>
        DummySeparatorFormat,           //  Don't use. Dummy chunk type to CoalesceChunks work properly
        DummyFormatPrefix,              //  Don't use. Dummy chunk type to CoalesceChunks work properly
        DummyFormat,                    //  Don't use. Dummy chunk type to CoalesceChunks work properly
        DummyFormatBoundaryCharOpen,    //  Don't use. Dummy chunk type to CoalesceChunks work properly
        DummyFormatBoundaryCharClose,    //  Don't use. Dummy chunk type to CoalesceChunks work properly
        DnFormat,                       // Format for the DN.
        DnFormatBoundaryCharOpen,       // The open char used in a DN format
        DnFormatBoundaryCharClose       // The close char used in a DN format
    }

    /// <summary>
    /// Enumeration of all possible types of <c>value references</c>' values.
    /// </summary>
    public enum ValueReferenceType
    {
        /// <summary>
        /// Text is value 0 and therefore the default of this enum. The Resolve overloads without an
        /// explicit result type document Text as their assumption.
        /// </summary>
        Text,
        Date,
        Email,
        Username,

        /// <summary>
        /// Dn is the last value. Adding a kind after it keeps the existing numbers stable.
        /// </summary>
        Dn,
    }

    /// <summary>
    /// Lower is value 0, so an unassigned or default letter case means lower case.
    /// </summary>
    public enum ValueReferenceLetterCase
    {
        Lower,
        Upper
    }
}
