namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents text case for value reference formatter.
    /// </summary>
    public enum TextCaseValueReferenceFormatterType
    {
        /// <summary>
        /// Convert string to lower case.
        /// </summary>
        ToLowerCase,
        /// <summary>
        /// Convert string to upper case.
        /// </summary>
        ToUpperCase
    }

    /// <summary>
    /// Represents transformation order of a value.
    /// </summary>
    public enum ValueReferenceFormatterOrder
    {
        /// <summary>
        /// Apply format first and then text transformations.
        /// </summary>
        Format,
        /// <summary>
        /// Apply text transformations first and then format.
        /// </summary>
        TextCase
    }

    /// <summary>
    /// Characters and keywords of the value reference syntax; the parser and formatter must agree
    /// on them, so changing one alters every stored expression.
    /// </summary>
    internal static class ValueReferenceConstants
    {
        public const char ValueReferenceDelimiter = '%';

        /// <summary>
        /// Shares the colon with SetTimeSeparator, so a time set inside a format cannot be split on
        /// this character alone.
        /// </summary>
        public const char FormatDelimiter = ':';

        public const char ModificationDelimiter = ',';

        public const char PlusOperator = '+';

        public const char MinusOperator = '-';

        /// <summary>
        /// Same character as FormatDelimiter; context decides which role it has.
        /// </summary>
        public const char SetTimeSeparator = ':';

        public const char YearChar = 'y';

        public const char MonthChar = 'M';

        public const char DayChar = 'd';

        /// <summary>
        /// Lower-case 'm' means minutes and upper-case 'M' means months, so these letters are case
        /// sensitive.
        /// </summary>
        public const char HourChar = 'h';

        public const char MinuteChar = 'm';

        public const char SecChar = 's';

        public const string TextCaseLower = "lower";

        public const string TextCaseUpper = "upper";

        public const string DateTimeZoneUtc = "utc";

        public const string FormatPrefix = "format";

        public const string FormatTimestamp = "timestamp";

        public const string FormatFull = "full";

        public const string FormatName = "name";

        public const string FormatDomain = "domain";
    }
}
