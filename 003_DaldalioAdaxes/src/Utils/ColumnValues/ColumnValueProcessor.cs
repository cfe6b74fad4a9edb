using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils.Mime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
    /// <summary>
    /// Lists group values by a localized caption plus a weight. Real groups use small weights (date
    /// groups run from -6 to 6), so the "Multiple" (500) and "Other" (1000) groups end up after
    /// them.
    /// </summary>
    public static class ColumnValueProcessor
    {
        /// <summary>
        /// Weight of multiple-values group.
        /// </summary>
        public const int GroupWeightMultiple = 500;

        /// <summary>
        /// Weight of other group.
        /// </summary>
        public const int GroupWeightOther = 1000;

        /// <summary>
        /// Contains information about special empty values.
        /// </summary>
        private readonly static Dictionary<string/*column name*/, EmptyValueInfo> emptyValues = new Dictionary<string, EmptyValueInfo>(StringComparer.OrdinalIgnoreCase)
        {
            {
                "logonHours", /* "All Hours" value */
                new EmptyValueInfo(
                    new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 },
                    new string[] { "user", "inetOrgPerson" })
            },
        };

        /// <summary>
        /// Class for internal maintenance of empty value information.
        /// </summary>
        private class EmptyValueInfo
        {
            /// <summary>
            /// Shared between callers of the static table and never changed after construction.
            /// </summary>
            private readonly object emptyValue;
            private readonly HashSet<string> supportedObjectTypes;

            /// <summary>
            /// Instantiates an instance of the class.
            /// </summary>
            /// <param name="emptyValue">Empty value of property.</param>
            /// <param name="objectTypes">Object types for which this column value is considered as empty, can be null - it means that the value is considered as empty for all object types.</param>
            public EmptyValueInfo(object emptyValue, string[] objectTypes)
            {
                this.emptyValue = emptyValue;

                // A null set means "every object type". An empty array instead gives an empty set
                // that matches no type.
                if (objectTypes != null)
                {
                    supportedObjectTypes = new HashSet<string>(objectTypes, StringComparer.OrdinalIgnoreCase);
                }
            }

            /// <summary>
            /// Returns the empty value.
            /// </summary>
            public object EmptyValue
            {
                get { return emptyValue; }
            }

            /// <summary>
            /// Returns whether the specified object type supports its associated empty value.
            /// </summary>
            /// <param name="objectType">Object type to check.</param>
            /// <returns>True if it supports, otherwise - false.</returns>
            public bool IsObjectTypeSupported(string objectType)
            {
                // Matched without regard to case, so "User" and "user" are treated the same.
                return supportedObjectTypes == null || supportedObjectTypes.Contains(objectType); 
            }
        }

        /// <summary>
        /// Returns whether value of specified column is considered as empty and shall be stored in database. For example, logonHours column is significant even when its value is empty.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <returns>True, if empty value of the column is considered as significant.</returns>
        public static bool IsEmptyValueSignificant(ColumnInfo columnInfo)
        {
            if (columnInfo == null)
            {
                throw new ArgumentNullException("columnInfo");
            }

            if (columnInfo.ColumnAsString == null)
            {
                return false;
            }

            // Only checks whether the column is listed, whatever the object type. The per-type
            // filter is applied only in GetEmptyValue.
            return emptyValues.ContainsKey(columnInfo.ColumnAsString);
        }

        /// <summary>
        /// Returns value of specified column registered in internal storage of "special" empty values.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="objectType">Object type to check.</param>
        /// <returns>Returns empty value, null if there is no empty value for the specified object type.</returns>
        public static object GetEmptyValue(ColumnInfo columnInfo, string objectType)
        {
            if (columnInfo == null)
            {
                throw new ArgumentNullException("columnInfo");
            }

            // An empty object type is rejected, not treated as "any type".
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            if (columnInfo.ColumnAsString == null)
            {
                return null;
            }

            EmptyValueInfo emptyValueInfo;
            // Column names are matched without regard to case, so "LogonHours" finds the same
            // entry.
            if (!emptyValues.TryGetValue(columnInfo.ColumnAsString, out emptyValueInfo))
            {
                return null;
            }

            if (!emptyValueInfo.IsObjectTypeSupported(objectType))
            {
                return null;
            }

            // Returns the shared instance from the static table. A caller that changes the array
            // changes it for every later caller.
            return emptyValueInfo.EmptyValue;
        }

        /// <summary>
        /// Gets a string representation of column value that can be presented to users.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="value">Raw column value.</param>
        /// <returns>String representation of column value.</returns>
        public static string GetValueDisplayText(ColumnInfo columnInfo, object value, IAdmServiceContext context)
        {
            if (columnInfo == null)
            {
                throw new ArgumentNullException("columnInfo");
            }

            // A null value gives empty text without checking the context, so a null context only
            // throws for non-null values.
            if (value == null)
            {
                return string.Empty;
            }

            ExceptionHelper.ThrowIfNull(context, "context");

            return GetValueDisplayTextCore(columnInfo, value, true, context);
        }

        /// <summary>
        /// Returns string representation of a specified value exactly as database stores it.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="value">Raw column value.</param>
        /// <returns>Raw column value as string.</returns>
        public static string GetValueRawText(ColumnInfo columnInfo, object value, IAdmServiceContext context)
        {
            if (columnInfo == null)
            {
                throw new ArgumentNullException("columnInfo");
            }

            ExceptionHelper.ThrowIfNull(context, "context");

            if (value == null)
            {
                return string.Empty;
            }

            // First attempt: convert through the column's declared syntax. Failures are swallowed
            // so that the value-based fallback below can try next.
            Syntax syntax = context.Schema.GetSyntax(columnInfo.Syntax);
            object syntaxedValue = null;
            try
            {
                syntaxedValue = syntax.ToLdap(syntax.FromAny(value, LocalizationContext.Current));
            }
            catch (Exception) { }

            if (syntaxedValue == null)
            {
                // Second attempt: infer a syntax from the value's own runtime type. This covers
                // values whose type does not match the column's declared syntax.
                syntax = Syntax.GetSyntaxForValue(value, false);
                if (syntax.Type != SyntaxType.Unknown)
                {
                    try
                    {
                        syntaxedValue = syntax.ToLdap(syntax.FromAny(value, LocalizationContext.Current));
                    }
                    catch (Exception)
                    {
                        syntaxedValue = null;
                    }
                }
            }

            if (syntaxedValue == null)
            {
                return string.Empty;
            }

            // Binary results become Base64 so that stored text stays printable. For example, the
            // bytes {1, 2, 3} become "AQID".
            byte[] octets = syntaxedValue as byte[];
            if (octets != null)
            {
                return Convert.ToBase64String(octets);
            }
            else
            {
                return syntaxedValue.ToString();
            }
        }

        /// <summary>
        /// Compare two values of specified column.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="xValue">A value of column to be compared.</param>
        /// <param name="yValue">A value of column to be compared.</param>
        /// <returns>A 32-bit signed integer that indicates the lexical relationship between the two comparands.</returns>
        /// <remarks>Note that virtual column values cannot be compared using standard (from schema obtained) comparer.</remarks>
        public static int CompareValues(ColumnInfo columnInfo, object xValue, object yValue, IAdmServiceContext context)
        {
            // Nulls sort after every non-null value, and two nulls are equal.
            if (xValue == null)
            {
                return (yValue == null) ? 0 : 1;
            }
            if (yValue == null)
            {
                return -1;
            }

            // A virtual column's own comparer takes precedence over the schema syntax comparer,
            // since its values need not follow the declared syntax.
            if (columnInfo.VirtualColumn?.ValueComparer != null)
            {
                return columnInfo.VirtualColumn.ValueComparer.Compare(xValue, yValue);
            }

            Syntax syntax = context.Schema.GetSyntax(columnInfo.Syntax);
            IComparer comparer = syntax.ValueComparer;

            try
            {
                return comparer.Compare(xValue, yValue);
            }
            catch (Exception)
            {
                // Values could be like arrays, so the type of a value may
                // differ from type associated with the syntax.
                AdsType type = syntax.AdsType;

                // Values whose type does not fit the syntax sort after those that do. Two
                // unsuitable values count as equal, which keeps the sort order consistent.
                bool xIsSuitable = type.IsTypeSuitable(xValue);
                bool yIsSuitable = type.IsTypeSuitable(yValue);

                if (!xIsSuitable && !yIsSuitable)
                {
                    return 0;
                }

                if (!xIsSuitable)
                {
                    return 1;
                }
                else if (!yIsSuitable)
                {
                    return -1;
                }

                // Unexpected `Compare` exception for suitable values.
                throw;
            }
        }

        /// <summary>
        /// Returns column values group for a list of column values.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="values">Column values.</param>
        /// <param name="objectType">Object type of the column values owner.</param>
        /// <returns>Column values group.</returns>
        public static ColumnValueGroup GetValuesGroup(ColumnInfo columnInfo, IList<object> values, string objectType, IAdmServiceContext context)
        {
            // A null or empty list is grouped as a single null value. Two or more values always go
            // to the "Multiple" group, whatever they contain.
            if (values == null || values.Count == 0)
            {
                return GetValueGroup(columnInfo, null, objectType, context);
            }
            else if (values.Count == 1)
            {
                return GetValueGroup(columnInfo, values[0], objectType, context);
            }
            else
            {
                return CreateMultipleGroup();
            }
        }

        /// <summary>
        /// Returns column values group for one column value.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="value">Column value.</param>
        /// <param name="objectType">Object type of the column value owner.</param>
        /// <returns>Column values group.</returns>
        public static ColumnValueGroup GetValueGroup(ColumnInfo columnInfo, object value, string objectType, IAdmServiceContext context)
        {
            ExceptionHelper.ThrowIfNull(columnInfo, "columnInfo");
            ExceptionHelper.ThrowIfNull(context, "context");

            ColumnValueGroup valueGroup;
            // Any failure while grouping sends the value to the "Other" group, so one bad value
            // cannot break the whole list.
            try      
            {
                // A virtual column decides first. If it returns null, the checks below use the
                // column's name and syntax instead.
                ColumnValueGroup? virtualColumnGroup = columnInfo.VirtualColumn?.GetGroupForValue(value, objectType);
                if (virtualColumnGroup.HasValue)
                {
                    valueGroup = virtualColumnGroup.Value;
                }
                else if (!string.IsNullOrEmpty(columnInfo.ColumnAsString) &&
                         StringComparer.OrdinalIgnoreCase.Equals(columnInfo.ColumnAsString, "name"))
                {
                    valueGroup = GetGroupForNameColumn(value);
                }
                else if (columnInfo.Syntax == SyntaxType.Timestamp)
                {
                    // Only accountExpires treats the "unspecified" timestamp as "Never".
                    bool
                        isExpiresColumn = StringComparer.OrdinalIgnoreCase.Equals(columnInfo.ColumnAsString, "accountExpires");

                    valueGroup = GetGroupForTimestampColumn(value, isExpiresColumn);
                }
                else if (columnInfo.Syntax.IsBinaryBlob())
                {
                    valueGroup = GetGroupForBinaryColumn(value);
                }
                else if (columnInfo.Syntax.IsDNSyntax())
                {
                    valueGroup = GetGroupForDNColumn(columnInfo, value, context);
                }
                else if (columnInfo.Syntax == SyntaxType.DateTime)
                {
                    valueGroup = GetGroupForDateTimeColumn(value);
                }
                else
                {
                    if (value == null)
                    {
                        valueGroup = CreateOtherGroup(InjectableResourceId.Unspecified);
                    }
                    else
                    {
                        // DN values are already handled in an earlier branch, so the short-name
                        // formatting is off here. It would only apply to DN-like syntaxes not
                        // caught above.
                        string displayText = GetValueDisplayTextCore(columnInfo, value, false, context);
                        if (string.IsNullOrEmpty(displayText))
                        {
                            valueGroup = CreateOtherGroup(InjectableResourceId.Unspecified);
                        }
                        else
                        {
                            valueGroup = new ColumnValueGroup(displayText);
                        }
                    }
                }
            }
            catch (Exception)
            {
                valueGroup = CreateOtherGroup(InjectableResourceId.Other);
            }

            return valueGroup;
        }

        /// <summary>
        /// Gets the short display name of a DN value.
        /// </summary>
        /// <param name="value">DN value.</param>
        /// <param name="context">Service context.</param>
        /// <returns>Display name of the DN.</returns>
        private static string GetDnDisplayText(object value, IAdmServiceContext context)
        {
            return DisplayNameBuilder.GetNameOnly(new DN((string)value), context);
        }

        /// <summary>
        /// Gets a string representation of column value.
        /// </summary>
        /// <param name="columnInfo">Column information.</param>
        /// <param name="value">Raw column value.</param>
        /// <param name="formatDnAsShortName">Whether to format DN values as short names.</param>
        /// <param name="context">Service context.</param>
        /// <returns>String representation of column value.</returns>
        private static string GetValueDisplayTextCore(ColumnInfo columnInfo, object value, bool formatDnAsShortName, IAdmServiceContext context)
        {
            // Only these three DN syntaxes get the path and short-name handling below. Other
            // DN-like syntaxes go on to the generic formatting.
            if (columnInfo.Syntax == SyntaxType.DN ||
                columnInfo.Syntax == SyntaxType.SystemDN ||
                columnInfo.Syntax == SyntaxType.MailboxDatabaseDN)
            {
                if (columnInfo.ColumnAsCustomColumn != null)
                {
                    string identifier;
                    // For custom columns, an Adaxes path is reduced to its GUID, SID or DN. A
                    // well-known SID is shown by its own display name, and other identifiers
                    // replace the value for the steps that follow.
                    if (TryExtractIdentifierFromAdsPath(value as string ?? string.Empty, out identifier))
                    {
                        Sid sid;
                        if (Sid.TryParse(identifier, out sid) && WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
                        {
                            return WellKnownSecurityPrincipalInfo.GetInfo(sid).DisplayName;
                        }

                        value = identifier;
                    }
                }

                if (formatDnAsShortName)
                {
                    // If short-name formatting fails, the value falls through to the generic
                    // formatting below instead of raising an error.
                    try
                    {
                        return GetDnDisplayText(value, context);
                    }
                    catch (Exception) { }
                }
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(columnInfo.ColumnAsString, "name"))
            {
                // If the column is "name", a null value would throw here. Callers either reject
                // null first or catch the exception.
                return Transform.RemoveNonReadableSuffixFromRdnValue(value.ToString());
            }

            string formattedValue = columnInfo.VirtualColumn?.FormatValue(value);
            if (formattedValue != null)
            {
                return formattedValue;
            }

            Syntax syntax = context.Schema.GetSyntax(columnInfo.Syntax);
            try
            {
                return syntax.ToDisplayString(value, LocalizationContext.Current);
            }
            catch (Exception) { }

            syntax = Syntax.GetSyntaxForValue(value, false);
            if (syntax.Type != SyntaxType.Unknown)
            {
                try
                {
                    return syntax.ToDisplayString(value, LocalizationContext.Current);
                }
                catch (Exception) { }
            }

            // When neither syntax can format the value, a localized "not available" text is
            // returned instead of throwing.
            return LocalizationContext.Current.GetString(InjectableResourceId.NotAvailable);
        }

        /// <summary>
        /// Gets group for value of "name" column.
        /// </summary>
        /// <param name="value">The value to get a group for.</param>
        /// <returns>Created column values group.</returns>
        private static ColumnValueGroup GetGroupForNameColumn(object value)
        {
            string str = value as string;
            if (!string.IsNullOrEmpty(str))
            {
                // Organize alphabetically by the first character
                char firstChar = char.ToLower(str[0], LocalizationContext.Current.CultureInfo);

                // Digits get weight 1, so they sort before the letter ranges (weights 2 to 4).
                if (firstChar >= 'a' && firstChar <= 'h')
                {
                    // From A to H
                    return new ColumnValueGroup("A-H", 2);
                }
                else if (firstChar >= 'i' && firstChar <= 'p')
                {
                    // From I to P
                    return new ColumnValueGroup("I-P", 3);
                }
                else if (firstChar >= 'q' && firstChar <= 'z')
                {
                    // From Q to Z
                    return new ColumnValueGroup("Q-Z", 4);
                }
                else if ((firstChar >= '0' && firstChar <= '9'))
                {
                    // From 0 to 9
                    return new ColumnValueGroup("0-9", 1);
                }
            }

            // Other
            return CreateOtherGroup(InjectableResourceId.Other);
        }

        /// <summary>
        /// Creates grouping for value of timestamp column.
        /// </summary>
        /// <param name="value">The value to create grouping for.</param>
        /// <param name="treatUnspecifiedAsNever">Whether to treat unspecified column value (0x7FFFFFFF7FFFFFFF) as <c>never</c> value.</param>
        /// <returns>Column value grouping.</returns>
        private static ColumnValueGroup GetGroupForTimestampColumn(object value, bool treatUnspecifiedAsNever)
        {
            if (value == null)
            {
                return CreateOtherGroup(InjectableResourceId.Other);
            }

            long val;
            // Accepts either an ADSI large-integer COM object or a boxed long. Any other type,
            // such as int, goes to "Other".
            IADsLargeInteger valueAsLargeInteger = value as IADsLargeInteger;
            if (valueAsLargeInteger != null)
            {
                val = AdsLargeInteger.ToInt64(valueAsLargeInteger);
            }
            else
            {
                if (!(value.GetType() == typeof(long)))
                {
                    return CreateOtherGroup(InjectableResourceId.Other);
                }
                else
                {
                    val = (long)value;
                }
            }

            // "Never" gets weight -100, which puts it before every date group.
            if (AdsLargeInteger.IsNever(val))
            {
                return new ColumnValueGroup(
                    LocalizationContext.Current.GetString(InjectableResourceId.Never), -100);
            }
            else if (AdsLargeInteger.IsUnspecified(val))
            {
                // For accountExpires, "unspecified" means the account does not expire, so it is
                // shown as "Never". For other columns it is shown as "Unspecified" with weight
                // 100.
                if (treatUnspecifiedAsNever)
                {
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.Never), -100);
                }

                return new ColumnValueGroup(
                    LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 100);
            }
            else
            {
                // FromFileTimeUtc throws ArgumentException for negative or out-of-range file
                // times. Such values are grouped as "Other".
                try
                {
                    return
                        GetGroupForDateTimeColumn(
                        DateTime.FromFileTimeUtc(val));
                }
                catch (ArgumentException)
                {
                    return CreateOtherGroup(InjectableResourceId.Other);
                }
            }
        }

        /// <summary>
        /// Creates grouping for value of datetime column.
        /// </summary>
        /// <param name="value">The value to create grouping for.</param>
        /// <returns>Column value grouping.</returns>
        private static ColumnValueGroup GetGroupForDateTimeColumn(object value)
        {
            if (value == null)
            {
                return CreateOtherGroup(InjectableResourceId.Unspecified);
            }

            try
            {
                // Only a boxed DateTime is accepted. Any other type fails the cast and is grouped
                // as "Other".
                return
                    GetGroupForDateTimeColumn((DateTime)value);
            }
            catch (InvalidCastException)
            {
                // Allow for non-existent columns
                return CreateOtherGroup(InjectableResourceId.Other);
            }
        }

        /// <summary>
        /// Creates grouping for value of type DN.
        /// </summary>
        /// <param name="columnInfo">Column to get group for.</param>
        /// <param name="value">Value to get group for.</param>
        /// <param name="context">Service context.</param>
        /// <returns>Column value grouping.</returns>
        private static ColumnValueGroup GetGroupForDNColumn(ColumnInfo columnInfo, object value, IAdmServiceContext context)
        {
            if (value == null)
            {
                return CreateOtherGroup(InjectableResourceId.Unspecified);
            }

            string group = GetValueDisplayTextCore(columnInfo, value, false, context);
            if (string.IsNullOrEmpty(group))
            {
                return CreateOtherGroup(InjectableResourceId.Unspecified);
            }

            // The case-insensitive DN hash separates groups for different DNs that have the same
            // short display text.
            int? invoker = default(int?);
            string strValue = value as string;

            if (strValue != null)
            {
                invoker = DN.StringComparer.GetHashCode(strValue);
            }

            return new ColumnValueGroup(group, 0, invoker);
        }

        /// <summary>
        /// Creates group for binary column.
        /// </summary>
        /// <param name="value">Column value</param>
        /// <returns>Column value group.</returns>
        private static ColumnValueGroup GetGroupForBinaryColumn(object value)
        {
            if (value == null)
            {
                return CreateOtherGroup(InjectableResourceId.Unspecified);
            }

            // The value must be a byte array. Any other type fails the cast, and the caller turns
            // that into the "Other" group.
            switch (MimeParser.Detect((byte[])value))
            {
                case MimeTypeEnum.Bmp:
                case MimeTypeEnum.Gif:
                case MimeTypeEnum.Ico:
                case MimeTypeEnum.Jpeg:
                case MimeTypeEnum.Png:
                case MimeTypeEnum.Svg:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.Image));

                case MimeTypeEnum.Csv:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.CsvDocument));

                case MimeTypeEnum.Pdf:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.PdfDocument));

                case MimeTypeEnum.Doc:
                case MimeTypeEnum.Docx:
                case MimeTypeEnum.Odt:
                case MimeTypeEnum.Rtf:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.WordDocument));

                case MimeTypeEnum.Ods:
                case MimeTypeEnum.Xls:
                case MimeTypeEnum.Xlsx:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.Workbook));

                case MimeTypeEnum.Zip:
                case MimeTypeEnum.Zip7Z:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.ZipArchive));

                case MimeTypeEnum.Rar:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.RarArchive));

                default:
                    return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.BinaryData));
            }
        }

        /// <summary>
        /// Creates column content grouping.
        /// </summary>
        /// <param name="valueDate">Date value.</param>
        /// <returns>Column value grouping.</returns>
        private static ColumnValueGroup GetGroupForDateTimeColumn(DateTime valueDate)
        {
            // Only UTC values are converted to local time. Local and unspecified kinds are taken
            // as already local.
            DateTime
                valueTimeDate = (valueDate.Kind == DateTimeKind.Utc) ?
                    LocalizationContext.Current.ConvertToLocalDateTime(valueDate) : valueDate,
                localUtcNow = LocalizationContext.Current.ConvertToLocalDateTime(DateTime.UtcNow);

            // The name is reversed from its meaning: isPast is true when the value lies in the
            // future. Future groups get positive weights (2 to 6), past groups negative weights
            // (-2 to -6), and Today gets 1.
            bool isPast = localUtcNow < valueTimeDate;

            TimeSpan delta = (isPast
                ? valueTimeDate.Subtract(localUtcNow)
                : localUtcNow.Subtract(valueTimeDate));

            // Whole days between the value and now, truncated. For example, 1.9 days gives 1.
            int deltaDays = (int)delta.TotalDays;
            // Day of week counted from 1, so Sunday is 1 and Saturday is 7.
            int utcNow = (int)localUtcNow.DayOfWeek + 1;

            // Moves the value one day toward now. If that lands on today, the value is tomorrow or
            // yesterday.
            DateTime yesterday = isPast
                ? valueTimeDate.Subtract(TimeSpan.FromDays(1))
                : valueTimeDate.Add(TimeSpan.FromDays(1));

            if (valueTimeDate.Year == localUtcNow.Year &&
                valueTimeDate.Month == localUtcNow.Month &&
                valueTimeDate.Day == localUtcNow.Day)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Today), 1);
            }
            else if (yesterday.Year == localUtcNow.Year &&
                     yesterday.Month == localUtcNow.Month &&
                     yesterday.Day == localUtcNow.Day)
            {
                InjectableResourceId resId = isPast ? InjectableResourceId.Tomorrow : InjectableResourceId.Yesterday;
                return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), isPast ? 2 : -2);
            }
            else if ((isPast && (utcNow + deltaDays) < 7) || (!isPast && (utcNow - deltaDays) > 1))
            {
                InjectableResourceId resId = isPast ? InjectableResourceId.SameWeek : InjectableResourceId.SameWeekNext;
                return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), isPast ? 3 : -3);
            }
            else if (valueTimeDate.Year == localUtcNow.Year &&
                     valueTimeDate.Month == localUtcNow.Month)
            {
                InjectableResourceId resId = isPast ? InjectableResourceId.ThisMonth : InjectableResourceId.MonthNext;
                return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), isPast ? 4 : -4);
            }
            else if (valueTimeDate.Year == localUtcNow.Year)
            {
                InjectableResourceId resId = isPast ? InjectableResourceId.ThisYear : InjectableResourceId.YearNext;
                return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), isPast ? 5 : -5);
            }
            else
            {
                InjectableResourceId resId = isPast ? InjectableResourceId.OtherYear : InjectableResourceId.OtherYearNext;
                return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), isPast ? 6 : -6);
            }
        }

        /// <summary>
        /// Creates column value group with specified resource ID.
        /// </summary>
        /// <param name="displayNameResourceId">Resource ID to get display name from.</param>
        /// <returns>Column value group.</returns>
        private static ColumnValueGroup CreateOtherGroup(InjectableResourceId displayNameResourceId = InjectableResourceId.Other)
        {
            // All "Other"-style groups share weight 1000 and are told apart only by their caption.
            return new ColumnValueGroup(LocalizationContext.Current.GetString(displayNameResourceId), GroupWeightOther);
        }

        /// <summary>
        /// Creates column value group for multiple-values column.
        /// </summary>
        /// <returns>Column value group.</returns>
        private static ColumnValueGroup CreateMultipleGroup()
        {
            return 
                new ColumnValueGroup(
                    LocalizationContext.Current.GetString(InjectableResourceId.Multiple), GroupWeightMultiple);
        }

        private static bool TryExtractIdentifierFromAdsPath(string str, out string identifier)
        {
            // Only strings with the "Adaxes:" prefix are parsed. Anything else is left for normal
            // DN formatting.
            if (!str.StartsWith("Adaxes:", StringComparison.OrdinalIgnoreCase))
            {
                identifier = null;
                return false;
            }

            AdsPath adsPath;
            if (!AdsPath.TryParse(str, out adsPath))
            {
                identifier = null;
                return false;
            }

            switch (adsPath.PathType)
            {
                case AdsPathType.Guid:
                    identifier = adsPath.Guid.ToString("B", CultureInfo.InvariantCulture);
                    return true;

                case AdsPathType.Sid:
                    identifier = adsPath.Sid.ToString();
                    return true;

                case AdsPathType.DN:
                    identifier= adsPath.DN;
                    return true;
            }

            // A path of any other type still counts as a success, with an empty identifier. The
            // caller then uses the empty string as the value.
            identifier = string.Empty;
            return true;
        }
    }
}
