namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Holds the characters and keywords for parsing value references such as %attribute:format%.
	/// FormattingDelimiter and SetTimeSeparator are both ':', so a parser must split off the
	/// attribute name at the first ':' before reading any time part, or a time like 1:30 would be
	/// taken for a format.
	/// </summary>
	internal static class ValueReferencesConstants
	{
		/// <summary>Specifies the delimiter used for Active Directory attribute value references.</summary>
		public const char ValueReferenceDelimiter = '%';

		/// <summary>Specifies the separator used to separate the Active Directory attribute name from the formatting string.</summary>
		public const char FormattingDelimiter = ':';

		/// <summary>
		/// Specifies the separator used to separate modification expression elements.
		/// </summary>
		public const char ModificationDelimiter = ',';

		/// <summary>
		/// Specifies the character used to add time to a tick count.
		/// </summary>
		public const char PlusOperator = '+';

		/// <summary>
		/// Specifies the character used to subtract time from a tick count.
		/// </summary>
		public const char MinusOperator = '-';

		/// <summary>
		/// Specifies the character used to separate the times of a TimeSpan object.
		/// </summary>
		public const char SetTimeSeparator = ':';

		/// <summary>
		/// Specifies the character used to represent a year.
		/// </summary>
		public const char YearChar = 'y';

		/// <summary>
		/// Specifies the character used to represent a month.
		/// </summary>
		public const char MonthChar = 'M';

		/// <summary>
		/// Specifies the character used to represent a day.
		/// </summary>
		public const char DayChar = 'd';

		/// <summary>
		/// Specifies the character used to represent an hour.
		/// </summary>
		public const char HourChar = 'h';

		/// <summary>
		/// Specifies the character used to represent a minute.
		/// </summary>
		public const char MinuteChar = 'm';

		/// <summary>
		/// Specifies the character to denote a second.
		/// </summary>
		public const char SecChar = 's';

		// Formats for string value references

		/// <summary>Specifies the string formatting specification for converting to lower case.</summary>
		public const string ToLowerFormatting = "lower";

		/// <summary>Specifies the string formatting specification for converting to upper case.</summary>
		public const string ToUpperFormatting = "upper";

		// Formats for date time value references

		public const string DateTimeZoneUtc = "utc";

		/// <summary>
		/// The 'format' keyword, like 'utc', 'lower' and 'upper', follows the FormattingDelimiter
		/// after the attribute name. Changing any of these strings breaks value references already
		/// written with the old keyword.
		/// </summary>
		public const string DateTimeFormatPrefix = "format";

		/// <summary>
		/// The date format for timestamp.
		/// </summary>
		public const string TimestampDateFormat = "timestamp";
	}
}
