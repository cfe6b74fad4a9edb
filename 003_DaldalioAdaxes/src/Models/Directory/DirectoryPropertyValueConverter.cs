/*
 * Translates property values between their stored directory form (ADSI values such as strings,
 * byte arrays and large integers) and the DTO form used by the models, in both directions. The
 * public static entry points pick a converter from the attribute's SyntaxType. When that is
 * Unknown, they use the DTO's DirectoryValueType, falling back to the runtime type of the value.
 * When no converter matches, the value passes through unchanged. Each converter is a private
 * nested subclass held as one static instance. It implements FromDto (DTO to stored value) and
 * ToDto (stored value to DTO). FromDto receives a provider of the property's current stored value,
 * which only the user parameters converter reads, so it can merge partial changes into that value.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Utils.Mime;
using System;
using System.Text.Json;

namespace Daldalio.Adaxes.Models.Directory
{
    public abstract class DirectoryPropertyValueConverter
    {
        /// <summary>
        /// The DirectoryValueType reported for DTOs this converter produces; the static ToDto
        /// copies it into DirectoryValueDto.Type.
        /// </summary>
        protected abstract DirectoryValueType ValueType { get; }

        /// <summary>
        /// Converts a DTO value into the form written to the directory; originalValueProvider may
        /// be null and is consulted only by converters that merge into the existing value.
        /// </summary>
        protected abstract object FromDto(object dto, Func<object> originalValueProvider);
        /// <summary>
        /// Converts a value read from the directory into its DTO form.
        /// </summary>
        protected abstract object ToDto(object adsValue);

        /// <summary>
        /// Maps a DTO's runtime type to a DirectoryValueType, with null and any unlisted type
        /// yielding Unknown. Sid has no branch, so a SID string is classed as String and reaches
        /// the SID converter only through an explicit syntax or type.
        /// </summary>
        public static DirectoryValueType GetValueType(object dto)
        {
            if (dto == null)
                return DirectoryValueType.Unknown;
            else if (dto is string)
                return DirectoryValueType.String;
            else if (dto is DirectoryObjectKey)
                return DirectoryValueType.DN;
            else if (dto is bool)
                return DirectoryValueType.Boolean;
            else if (dto is Int32)
                return DirectoryValueType.Integer;
            else if (dto is byte[])
                return DirectoryValueType.Binary;
            else if (dto is BinaryBlobDto)
                return DirectoryValueType.BinaryBlob;
            else if (dto is DateTime)
                return DirectoryValueType.DateTime;
            else if (dto is LargeIntegerDto)
                return DirectoryValueType.LargeInteger;
            else if (dto is TimestampDto)
                return DirectoryValueType.Timestamp;
            else if (dto is Guid)
                return DirectoryValueType.Guid;
            else if (dto is UserParametersDto)
                return DirectoryValueType.UserParameters;
            else if (dto is M365LicensesValueDto)
                return DirectoryValueType.M365Licenses;
            else if (dto is MembershipRulesValueDto)
                return DirectoryValueType.MembershipRules;
            else if (dto is RecurrencePatternDto)
                return DirectoryValueType.RecurrencePattern;

            return DirectoryValueType.Unknown;
        }

        /// <summary>
        /// Both Binary and BinaryBlob map to SyntaxType.Binary; any value type without a case,
        /// Unknown included, maps to SyntaxType.Unknown.
        /// </summary>
        public static SyntaxType GetSyntaxForValueType(DirectoryValueType valueType)
        {
            switch (valueType)
            {
                case DirectoryValueType.DN:
                    return SyntaxType.DN;
                case DirectoryValueType.String:
                    return SyntaxType.String;
                case DirectoryValueType.Boolean:
                    return SyntaxType.Boolean;
                case DirectoryValueType.Integer:
                    return SyntaxType.Int32;
                case DirectoryValueType.Binary:
                case DirectoryValueType.BinaryBlob:
                    return SyntaxType.Binary;
                case DirectoryValueType.DateTime:
                    return SyntaxType.DateTime;
                case DirectoryValueType.LargeInteger:
                    return SyntaxType.Int64;
                case DirectoryValueType.Timestamp:
                    return SyntaxType.Timestamp;
                case DirectoryValueType.Guid:
                    return SyntaxType.Guid;
                case DirectoryValueType.Sid:
                    return SyntaxType.Sid;
                case DirectoryValueType.UserParameters:
                    return SyntaxType.UserParameters;
                case DirectoryValueType.M365Licenses:
                    return SyntaxType.M365Licenses;
                case DirectoryValueType.MembershipRules:
                    return SyntaxType.MembershipRules;
                case DirectoryValueType.RecurrencePattern:
                    return SyntaxType.RecurrencePattern;
                default:
                    return SyntaxType.Unknown;
            }
        }

        /// <summary>
        /// A null DTO gives null; otherwise the DTO's declared Type is passed on so it can choose
        /// the converter when the syntax is unknown.
        /// </summary>
        public static object FromDto(DirectoryValueDto dto, SyntaxType syntaxType, Func<object> currentValueProvider)
        {
            if (dto == null)
                return null;

            return FromDtoCore(dto.Value, dto.Type, syntaxType, currentValueProvider);
        }

        /// <summary>
        /// For a bare value with no declared type, the converter choice falls back to the value's
        /// runtime type when syntaxType is Unknown.
        /// </summary>
        public static object FromDtoValue(object dtoValue, SyntaxType syntaxType, Func<object> currentValueProvider)
        {
            return FromDtoCore(dtoValue, DirectoryValueType.Unknown, syntaxType, currentValueProvider);
        }

        private static object FromDtoCore(object value, DirectoryValueType valueType, SyntaxType syntaxType, Func<object> currentValueProvider)
        {
            if (value == null)
                return null;

            DirectoryPropertyValueConverter converter;
            // A known syntax always wins over the value type. For example, a string with syntax DN
            // goes to DNConverter and stays a DN string. The same string with Unknown syntax and
            // Unknown type is classed as String, finds no converter and is returned as is.
            if (syntaxType != SyntaxType.Unknown)
                converter = GetConverter(syntaxType);
            else
            {
                // The value-type lookup has no case for String, Integer, Boolean, MembershipRules,
                // RecurrencePattern and others, so without a syntax those values pass through
                // unconverted.
                if (valueType == DirectoryValueType.Unknown)
                    valueType = GetValueType(value);
                converter = GetConverter(valueType);
            }

            // No converter means the value is taken to be already in its stored form.
            if (converter == null)
                return value;
            return converter.FromDto(value, currentValueProvider);
        }

        public static DirectoryValueDto ToDto(object adsValue, SyntaxType syntaxType)
        {
            // A null stored value still yields a DTO, with a null Value and Unknown type, rather
            // than null.
            if (adsValue == null)
                return new DirectoryValueDto { Value = null, Type = DirectoryValueType.Unknown };

            // With no syntax supplied, one is inferred from the value itself through
            // Syntax.GetSyntaxForValue.
            if (syntaxType == SyntaxType.Unknown)
                syntaxType = Syntax.GetSyntaxForValue(adsValue, false).Type;

            var converter = GetConverter(syntaxType);
            // Without a converter, the raw value becomes the DTO value and its type comes from its
            // CLR type. For example, an Int32 is tagged Integer and an unlisted type Unknown.
            if (converter == null)
                return new DirectoryValueDto { Value = adsValue, Type = GetValueType(adsValue) };
            else
                return new DirectoryValueDto { Value = converter.ToDto(adsValue), Type = converter.ValueType };
        }

        /// <summary>
        /// Same lookup as ToDto but returns only the converted value, with no type tag and null for
        /// null input.
        /// </summary>
        public static object ToDtoValue(object adsValue, SyntaxType syntaxType)
        {
            if (adsValue == null)
                return null;

            if (syntaxType == SyntaxType.Unknown)
                syntaxType = Syntax.GetSyntaxForValue(adsValue, false).Type;

            var converter = GetConverter(syntaxType);
            if (converter == null)
                return adsValue;
            else
                return converter.ToDto(adsValue);
        }

        public static object[] ToDtoValues(object[] adsValues, SyntaxType syntaxType)
        {
            ExceptionHelper.ThrowIfNull(adsValues, "adsValues");
            // An empty array is returned as the same instance, since there is no element to infer
            // a syntax from.
            if (adsValues.Length == 0)
                return adsValues;

            // The syntax is inferred from the first element only, and every later element is
            // converted as if it had that syntax.
            if (syntaxType == SyntaxType.Unknown)
                syntaxType = Syntax.GetSyntaxForValue(adsValues[0], false).Type;

            var converter = GetConverter(syntaxType);
            // Without a converter, the input array itself is returned; with one, a new array of
            // the same length is built.
            if (converter == null)
                return adsValues;

            return Array.ConvertAll(adsValues, adsValue => converter.ToDto(adsValue));
        }

        /// <summary>
        /// Maps a schema syntax to a converter. Syntaxes without an explicit case are resolved
        /// through their base syntax, where only DN, Int64 and Sid have converters.
        /// </summary>
        private static DirectoryPropertyValueConverter GetConverter(SyntaxType syntax)
        {
            switch (syntax)
            {
                case SyntaxType.DN:
                    return dn;

                // These two return null before the base-syntax lookup in the default branch is
                // reached, so their values are passed through untouched.
                case SyntaxType.SystemDN:
                case SyntaxType.MailboxDatabaseDN:
                    return null;

                case SyntaxType.Binary:
                // Image values share the binary blob converter, so they too are exposed with a
                // size and a detected MIME type.
                case SyntaxType.Image:
                    return binaryBlob;

                case SyntaxType.Guid:
                    return guid;

                case SyntaxType.Timestamp:
                // AccountExpires shares the timestamp converter and with it the Unspecified and
                // Never handling.
                case SyntaxType.AccountExpires:
                    return timestamp;

                case SyntaxType.UserParameters:
                    return userParameters;

                case SyntaxType.DNWithBinary:
                    return dnWithBinary;

                case SyntaxType.DNWithString:
                    return dnWithString;

                case SyntaxType.UnicodePwd:
                    return unicodePwd;

                case SyntaxType.M365Licenses:
                    return m365Licenses;

                case SyntaxType.MembershipRules:
                    return membershipRules;

                case SyntaxType.RecurrencePattern:
                    return recurrencePattern;

                default:
                    // Derived syntaxes fall back to their base syntax, so any syntax whose base is
                    // Int64 is read as a LargeIntegerDto.
                    switch (syntax.GetBaseSyntax())
                    {
                        case SyntaxType.DN:
                            return dn;

                        case SyntaxType.Int64:
                            return largeInteger;

                        case SyntaxType.Sid:
                            return sid;

                        default:
                            return null;
                    }
            }
        }

        /// <summary>
        /// Used only when the syntax is Unknown. It has no case for String, so the DN-with-binary,
        /// DN-with-string and password converters, which report String, are never chosen this way.
        /// </summary>
        private static DirectoryPropertyValueConverter GetConverter(DirectoryValueType valueType)
        {
            switch (valueType)
            {
                case DirectoryValueType.DN:
                    return dn;

                case DirectoryValueType.BinaryBlob:
                    return binaryBlob;

                case DirectoryValueType.Guid:
                    return guid;

                case DirectoryValueType.Timestamp:
                    return timestamp;

                case DirectoryValueType.UserParameters:
                    return userParameters;

                case DirectoryValueType.LargeInteger:
                    return largeInteger;

                case DirectoryValueType.Sid:
                    return sid;

                case DirectoryValueType.M365Licenses:
                    return m365Licenses;

                default:
                    return null;
            }
        }

        #region Converters

        /// <summary>
        /// Directory DNs are stored as strings and exposed as DirectoryObjectKey instances.
        /// </summary>
        private class DNConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.DN; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                string dn;
                // DN keys and invalid keys are written back as their string form, and a plain
                // string is kept as is. Any other DirectoryObjectKey is resolved to its ADS path,
                // and a value of another type fails the cast.
                if (dto is DNDirectoryObjectKey)
                    dn = dto.ToString();
                else if (dto is InvalidDirectoryObjectKey)
                    dn = dto.ToString();
                else if (dto is string)
                    dn = (string)dto;
                else
                    dn = ((DirectoryObjectKey)dto).ToAdsPath().Path;

                return dn;
            }

            protected override object ToDto(object adsValue)
            {
                string dn = (string)adsValue;
                // The ADS path is built from the DN alone, with a null first argument.
                var key = new AdsPath(null, dn);
                // An exception from DirectoryObjectKey.Create, for example on a malformed DN, is
                // absorbed by wrapping the raw string in an InvalidDirectoryObjectKey, so one bad
                // DN does not abort the read.
                try
                {
                    return DirectoryObjectKey.Create(key);
                }
                catch (Exception)
                {
                    return new InvalidDirectoryObjectKey(dn);
                }
            }
        }

        /// <summary>
        /// Binary attributes are stored as byte arrays and exposed as BinaryBlobDto carrying the
        /// data, its size and a MIME type.
        /// </summary>
        private class BinaryBlobConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.BinaryBlob; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                // Accepts a plain byte array as well as a BinaryBlobDto, returning the array
                // unchanged.
                if (dto is byte[])
                    return dto;

                return ((BinaryBlobDto)dto).Data;
            }

            protected override object ToDto(object adsValue)
            {
                var data = (byte[])adsValue;
                // Size is the byte count and Type is the MIME type detected from the content, so a
                // 3-byte array gives Size 3.
                return new BinaryBlobDto
                {
                    Data = data,
                    Size = data.Length,
                    Type = MimeTypes.ConvertToString(MimeParser.Detect(data))
                };
            }
        }

        private class GuidConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.Guid; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                // Goes through the value's string form, so both a Guid and a GUID string are
                // accepted. The stored result is the 16-byte array from Guid.ToByteArray.
                return new Guid(dto.ToString()).ToByteArray();
            }

            protected override object ToDto(object adsValue)
            {
                // Stored GUIDs may arrive as strings or as byte arrays; new Guid(byte[]) throws
                // ArgumentException for any length other than 16.
                if (adsValue is string)
                {
                    return new Guid((string)adsValue);
                }
                else
                {
                    var data = (byte[])adsValue;
                    return new Guid(data);
                }
            }
        }

        private class TimestampConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.Timestamp; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                TimestampDto timestampDto = (TimestampDto)dto;
                // Unspecified stores 0, as does a Specific kind without a value. Never stores
                // Int64.MaxValue, and a specific date is converted by AdsiConvert.
                if (timestampDto.Kind == TimestampKind.Unspecified)
                    return new AdsLargeInteger(0L);
                else if (timestampDto.Kind == TimestampKind.Never)
                    return new AdsLargeInteger(Int64.MaxValue);
                else if (timestampDto.SpecificValue.HasValue == false)
                    return new AdsLargeInteger(0L);
                else
                    return AdsiConvert.ToAdsLargeInteger(timestampDto.SpecificValue.Value);
            }

            protected override object ToDto(object adsValue)
            {
                DateTime now;
                Int64 value;

                // Values arrive either as an IADsLargeInteger COM object or as a boxed Int64;
                // anything else fails the cast.
                IADsLargeInteger largeInteger = adsValue as IADsLargeInteger;
                if (largeInteger != null)
                {
                    value = AdsLargeInteger.ToInt64(largeInteger);
                }
                else
                {
                    value = (Int64)adsValue;
                }

                // The special markers are checked before date conversion, so they are never turned
                // into dates.
                if (AdsLargeInteger.IsUnspecified(value))
                    return new TimestampDto(TimestampKind.Unspecified);
                else if (AdsLargeInteger.IsNever(value))
                    return new TimestampDto(TimestampKind.Never);
                // A value outside the DateTime range is reported as Unspecified rather than
                // failing the whole read.
                try
                {
                    now = AdsiConvert.ToDateTimeUtc(value);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return new TimestampDto(TimestampKind.Unspecified);
                }

                return new TimestampDto(now);
            }
        }

        /// <summary>
        /// Int64 values are exposed as LargeIntegerDto. Input may be a string handed to
        /// AdsLargeInteger, or a LargeIntegerDto whose High and Low parts are passed separately.
        /// </summary>
        private class LargeIntegerConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.LargeInteger; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                if (dto is string)
                    return new AdsLargeInteger((string)dto);

                LargeIntegerDto dtoLargeInteger = (LargeIntegerDto)dto;
                return new AdsLargeInteger(dtoLargeInteger.High, dtoLargeInteger.Low);
            }

            protected override object ToDto(object adsValue)
            {
                Int64 value;

                // Same input handling as the timestamp converter: an IADsLargeInteger or a boxed
                // Int64.
                IADsLargeInteger largeInteger = adsValue as IADsLargeInteger;
                if (largeInteger != null)
                {
                    value = AdsLargeInteger.ToInt64(largeInteger);
                }
                else
                {
                    value = (Int64)adsValue;
                }

                return new LargeIntegerDto(value);
            }
        }

        /// <summary>
        /// User parameters are stored as one encoded LDAP string and exposed field by field as
        /// UserParametersDto.
        /// </summary>
        private class UserParametersConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.UserParameters; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                UserParametersDto propertyDto = (UserParametersDto)dto;
                UserParamsValue userParams = null;

                // The current stored value is used as the base, so settings the DTO does not carry
                // are kept. A missing provider, a value not in user parameters form, or a
                // FormatException while parsing each start from a new empty value instead.
                if (originalValueProvider != null)
                {
                    string originalValue = (string)originalValueProvider();
                    if (UserParamsValue.IsUserParametersString(originalValue))
                    {
                        try
                        {
                            userParams = UserParamsValue.CreateFromLdapValue(originalValue);
                        }
                        catch (System.FormatException)
                        {
                        }
                    }
                }

                if (userParams == null)
                    userParams = new UserParamsValue();

                // The string settings change only when the DTO supplies them, so null means keep
                // the existing value. The settings from AllowLogon on are always overwritten.
                if (propertyDto.HomeDirectory != null)
                    userParams.HomeDirectory = propertyDto.HomeDirectory as string;

                if (propertyDto.InitialProgram != null)
                    userParams.InitialProgram = propertyDto.InitialProgram as string;

                if (propertyDto.ProfilePath != null)
                    userParams.ProfilePath = propertyDto.ProfilePath as string;

                if (propertyDto.WorkDirectory != null)
                    userParams.WorkDirectory = propertyDto.WorkDirectory as string;

                if (propertyDto.HomeDrive != null)
                    userParams.HomeDrive = propertyDto.HomeDrive;

                userParams.AllowLogon = propertyDto.AllowLogon;
                userParams.BrokenConnectionAction = propertyDto.BrokenConnectionAction;
                userParams.ConnectClientDrivesAtLogon = propertyDto.ConnectClientDrivesAtLogon;
                userParams.ConnectClientPrintersAtLogon = propertyDto.ConnectClientPrintersAtLogon;
                userParams.DefaultToMainPrinter = propertyDto.DefaultToMainPrinter;
                userParams.EnableRemoteControl = propertyDto.EnableRemoteControl;
                userParams.MaxConnectionTime = propertyDto.MaxConnectionTime;
                userParams.MaxDisconnectionTime = propertyDto.MaxDisconnectionTime;
                userParams.MaxIdleTime = propertyDto.MaxIdleTime;
                userParams.ReconnectionAction = propertyDto.ReconnectionAction;

                // The merged settings are encoded back into the single string that is stored.
                return userParams.ToLdapValue();
            }

            protected override object ToDto(object adsValue)
            {
                string rawValue = (string)adsValue;
                // A string not in user parameters form, or any exception while parsing it, yields
                // null. The resulting DirectoryValueDto then has a null Value with the
                // UserParameters type.
                if (!UserParamsValue.IsUserParametersString(rawValue))
                    return null;

                UserParamsValue userParams;
                try
                {
                    userParams = UserParamsValue.CreateFromLdapValue(rawValue);
                }
                catch (Exception)
                {
                    return null;
                }

                var value = new UserParametersDto();
                value.AllowLogon = userParams.AllowLogon;
                value.BrokenConnectionAction = userParams.BrokenConnectionAction;
                value.ConnectClientDrivesAtLogon = userParams.ConnectClientDrivesAtLogon;
                value.ConnectClientPrintersAtLogon = userParams.ConnectClientPrintersAtLogon;
                value.DefaultToMainPrinter = userParams.DefaultToMainPrinter;
                value.EnableRemoteControl = userParams.EnableRemoteControl;
                value.HomeDirectory = userParams.HomeDirectory;
                value.HomeDrive = userParams.HomeDrive;
                value.InitialProgram = userParams.InitialProgram;
                value.MaxConnectionTime = userParams.MaxConnectionTime;
                value.MaxDisconnectionTime = userParams.MaxDisconnectionTime;
                value.MaxIdleTime = userParams.MaxIdleTime;
                value.ProfilePath = userParams.ProfilePath;
                value.ReconnectionAction = userParams.ReconnectionAction;
                value.WorkDirectory = userParams.WorkDirectory;

                return value;
            }
        }

        /// <summary>
        /// DN-with-binary values are exposed as plain strings, hence the String value type. FromDto
        /// parses the string into AdsDNWithBinary, and ToDto uses the stored value's ToString form.
        /// </summary>
        private class DnWithBinaryConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.String; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                return new AdsDNWithBinary((string)dto);
            }

            protected override object ToDto(object adsValue)
            {
                return adsValue.ToString();
            }
        }

        /// <summary>
        /// Same scheme as the DN-with-binary converter, using AdsDNWithString.
        /// </summary>
        private class DnWithStringConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.String; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                return new AdsDNWithString((string)dto);
            }

            protected override object ToDto(object adsValue)
            {
                return adsValue.ToString();
            }
        }

        /// <summary>
        /// SIDs are stored as binary and exposed as SID strings; some stored values are strings
        /// instead, holding either a SID or a DN.
        /// </summary>
        private class SidConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.Sid; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                // A DN key is written as its DN string, and a string that does not parse as a SID
                // is also written as is. Only a parsed SID becomes its binary form.
                DNDirectoryObjectKey dnDto = dto as DNDirectoryObjectKey;
                if (dnDto != null)
                    return dnDto.ToString();

                string value = (string)dto;
                Sid sid;
                if (Sid.TryParse(value, out sid) == false)
                    return value;
                return sid.GetBinaryForm();
            }

            protected override object ToDto(object adsValue)
            {
                object value;
                Sid sid;
                // A string is tried first as a SID, giving its canonical string form, and then as
                // a DN key; one that is neither is returned raw. A non-string must be a byte array
                // holding the binary SID from offset 0.
                if (adsValue is string)
                {
                    if (Sid.TryParse((string)adsValue, out sid))
                        return sid.ToString();
                    try
                    {
                        value = new DNDirectoryObjectKey((string)adsValue);
                    }
                    catch (InvalidDNException)
                    {
                        // return invalid string from display specifier
                        value = (string)adsValue;
                    }
                    return value;
                }
                else
                    return new Sid((byte[])adsValue, 0).ToString();
            }
        }

        /// <summary>
        /// The DTO carries the password as a string and the stored form is the unicodePwd byte
        /// encoding produced by AdsiConvert; the exposed type is String.
        /// </summary>
        private class UnicodePwdConverter : DirectoryPropertyValueConverter
        {
            protected override DirectoryValueType ValueType
            {
                get { return DirectoryValueType.String; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                return AdsiConvert.ConvertPasswordToUnicodePwd((string)dto);
            }

            protected override object ToDto(object adsValue)
            {
                return AdsiConvert.ConvertPasswordFromUnicodePwd((byte[])adsValue);
            }
        }

        /// <summary>
        /// Values stored as JSON text and exposed as typed DTOs of T; each instance carries the
        /// DirectoryValueType it reports.
        /// </summary>
        private class JsonValueConverter<T> : DirectoryPropertyValueConverter
        {
            private readonly DirectoryValueType valueType;

            public JsonValueConverter(DirectoryValueType valueType)
            {
                this.valueType = valueType;
            }

            protected override DirectoryValueType ValueType
            {
                get { return valueType; }
            }

            protected override object FromDto(object dto, Func<object> originalValueProvider)
            {
                // The DTO must already be a T; it is serialized to the JSON string that gets
                // stored.
                return JsonSerializationHelper.Serialize((T)dto);
            }

            protected override object ToDto(object adsValue)
            {
                // A value that is already a T is returned as is. Otherwise it must be a JSON
                // string, which is deserialized with the shared JsonSerializationHelper options.
                if (adsValue is T)
                {
                    T value = (T)adsValue;
                    return value;
                }

                return JsonSerializer.Deserialize<T>((string)adsValue, JsonSerializationHelper.Options);
            }
        }

        /// <summary>
        /// Each converter has one shared instance, handed out by both GetConverter overloads; none
        /// keeps mutable state between calls.
        /// </summary>
        private static readonly DNConverter dn = new DNConverter();
        private static readonly BinaryBlobConverter binaryBlob = new BinaryBlobConverter();
        private static readonly GuidConverter guid = new GuidConverter();
        private static readonly TimestampConverter timestamp = new TimestampConverter();
        private static readonly LargeIntegerConverter largeInteger = new LargeIntegerConverter();
        private static readonly UserParametersConverter userParameters = new UserParametersConverter();
        private static readonly DnWithBinaryConverter dnWithBinary = new DnWithBinaryConverter();
        private static readonly DnWithStringConverter dnWithString = new DnWithStringConverter();
        private static readonly SidConverter sid = new SidConverter();
        private static readonly UnicodePwdConverter unicodePwd = new UnicodePwdConverter();
        /// <summary>
        /// The three JSON-backed converters differ only in their DTO type and in the value type
        /// they report.
        /// </summary>
        private static readonly JsonValueConverter<M365LicensesValueDto> m365Licenses = new JsonValueConverter<M365LicensesValueDto>(DirectoryValueType.M365Licenses);
        private static readonly JsonValueConverter<MembershipRulesValueDto> membershipRules = new JsonValueConverter<MembershipRulesValueDto>(DirectoryValueType.MembershipRules);
        private static readonly JsonValueConverter<RecurrencePatternDto> recurrencePattern = new JsonValueConverter<RecurrencePatternDto>(DirectoryValueType.RecurrencePattern);

        #endregion
    }
}
