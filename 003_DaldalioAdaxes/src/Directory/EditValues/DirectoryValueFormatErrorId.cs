namespace Daldalio.Adaxes.Directory.EditValues
{
    /// <summary>
    /// Identifies the kind of problem found in a value entered for a directory property.
    /// </summary>
    public enum DirectoryValueFormatErrorId
    {
        Ok = 0,
        DirectoryValueForbidden,
        SingleValueForbidden,
        PropertyValueDoesnotMatch,
        RegexpPatternMismatch,
        TooShort,
        TooLong,
        DataTooShort,
        DataTooLong,
        ValueStartMismatch,
        ValueStartMismatch2,
        ValueEndMismatch,
        ValueEndMismatch2,
        ValueContainsMismatch,
        ValueContainsMismatch2,
    }
}
