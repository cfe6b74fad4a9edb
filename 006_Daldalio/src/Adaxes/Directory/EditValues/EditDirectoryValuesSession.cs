/*
 * Keeps a remotable editing session for one directory object that is being created or updated. It
 * holds per-property metadata sent to clients, the current values of each property with a sequence
 * number (USN) per value, and binary values kept in session blob storage. The constructor builds a
 * chain of property handlers for the object's kind, then initializes properties, loads values,
 * generates defaults and copies values in a fixed order, because later steps read what earlier
 * ones stored. Public calls lock the shared session state. Client edits flow through the handler
 * chain, which applies USN-checked modifications, regenerates dependent values through the value
 * reference resolver and reports changed values and property info.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.MembershipRules;
using Daldalio.Adaxes.Models.Directory.ObjectRequirements;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.PropertyPatterns;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.EditValues
{
    /// <summary>
    /// Session object handed to remote clients. All mutable data lives in one SessionState instance
    /// that the public members lock, while blob storage is created lazily on first use and guards
    /// itself with its own lock.
    /// </summary>
    public sealed class EditDirectoryValuesSession
        : AdmMarshalByRefObject
        , IEditDirectoryValuesSession2
        , IEditDirectoryValuesSession
        , IDisposable
    {
        #region Types

        /// <summary>
        /// Shared mutable state of one session, also used as the lock object by public members and
        /// by SessionPropertyValueRetriever. Property and value maps compare names
        /// case-insensitively, so 'Mail' and 'mail' name the same entry.
        /// </summary>
        private sealed class SessionState
        {
            /// <summary>
            /// Set to now plus the idle time by the constructor and by Prolong; the session only
            /// exposes it, and acting on expiry is left to whoever reads it.
            /// </summary>
            public DateTime ExpiresAtUtc { get; set; }
            /// <summary>
            /// Largest USN seen from client calls (SetValues and InitM365AccountProperties).
            /// Handlers stamp it onto a PropertyState's Usn when they change that property's info,
            /// so clients can order info updates against the value edits they sent.
            /// </summary>
            public int HighestUsn { get; set; }
            /// <summary>
            /// Filled only in create mode by InitMissingRequiredProperties; in update mode it stays
            /// null and GetMissingRequiredProperties returns that null.
            /// </summary>
            public string[]? MissingRequiredProperties { get; set; }

            /// <summary>
            /// Metadata for each initialized property, including implicit entries that were added
            /// only to hold values and are hidden from GetProperties.
            /// </summary>
            public Dictionary<string, PropertyState> Properties { get; }
                = new(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Current values per property. It can hold names with no entry in Properties, such as
            /// names loaded only because a value template references them, or extra names pulled in
            /// when userAccountControl is loaded.
            /// </summary>
            public Dictionary<string, PropertyValuesState> Values { get; }
                = new(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Errors from value loading, each naming the properties it affected; ResetFailures
            /// trims names from these before a reload and SetFailures appends new ones.
            /// </summary>
            public List<GetPropertyValuesFailureDto> GetValuesFailures { get; }
                = new();
        }

        /// <summary>
        /// Per-property metadata built by the handler chain's InitProperty and refreshed by
        /// UpdateProperty; GetPropertyDto turns it into what clients see.
        /// </summary>
        private class PropertyState
        {
            /// <summary>
            /// Needed only to pick a value converter for the property's syntax when predefined
            /// values are turned into DTOs.
            /// </summary>
            private readonly EditDirectoryValuesSession session;

            public AttributeType AttributeType { get; init; }
            /// <summary>
            /// Starts from the schema query result and the property pattern; later handlers can
            /// raise it (password policy, location) or clear it (licenses after the account exists,
            /// location without data).
            /// </summary>
            public bool Required { get; set; }
            /// <summary>
            /// Explicit bounds set by a handler; in GetPropertyDto they override the schema bounds
            /// on whichever side is set.
            /// </summary>
            public PropertyValueRange? Range { get; set; }
            public string? Help { get; set; }
            public string? Hint { get; set; }
            public PropertyDependency[]? Dependencies { get; set; }
            /// <summary>
            /// Property pattern constraints for this property; ValidateAll runs each of them and
            /// GetPropertyDto and GetPredefinedValues read value-length and value-range ones.
            /// </summary>
            public IAdmPropertyPatternConstraint[]? Constraints { get; set; }
            public bool NoPermissions { get; set; }
            public bool SyncInProgress { get; set; }
            /// <summary>
            /// Raw values offered to the client as the full list of choices; when set they take
            /// precedence over a value range constraint's list.
            /// </summary>
            public object[]? PredefinedValues { get; set; }
            /// <summary>
            /// Syntax-specific data for the client (password requirements, suffix lists, forced
            /// flags); handlers replace it and move Usn when it changes meaningfully.
            /// </summary>
            public PropertyExtraDataDto? ExtraData { get; set; }
            /// <summary>
            /// USN at which this property's info last changed; handlers set it from HighestUsn
            /// whenever they alter Required or ExtraData after initialization.
            /// </summary>
            public int Usn { get; set; }
            /// <summary>
            /// True for properties initialized only so values can be stored (by SetValues, copying
            /// or M365 setup) or dropped by SetProperties. They are left out of GetProperties and
            /// out of rebuilt property info in results, but keep their values.
            /// </summary>
            public bool Implicit { get; set; }

            public PropertyState(EditDirectoryValuesSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Case-insensitive, to match the case-insensitive maps used throughout the session.
            /// </summary>
            public bool Is(string name)
            {
                return AttributeType.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Builds the client DTO. Min and max come from three sources in rising priority, each
            /// overwriting the previous: schema range, explicit Range, then a value-length
            /// constraint. Example: schema upper bound 64, no Range, length constraint max 20 gives
            /// MaxRange 20 and no MinRange.
            /// </summary>
            public PropertyInfoDto GetPropertyDto()
            {
                var dto = new PropertyInfoDto
                {
                    Property = AttributeType.Name,
                    Help = Help,
                    Hint = Hint,
                    Required = Required,
                    NoPerms = NoPermissions,
                    SyncInProgress = SyncInProgress,
                    PredefinedValues = GetPredefinedValues(),
                    Syntax = AttributeType.Syntax.Type,
                    ExtraData = ExtraData,
                    Usn = Usn
                };

                // Only dependent property names go to the client; the action flags stay on the
                // server.
                if (Dependencies is not null)
                {
                    dto.DependentProperties = Array.ConvertAll(Dependencies, d => d.Property);
                }

                // Schema ranges are ignored for case-exact strings and URLs, and a bound of zero
                // counts as absent, so a schema lower bound of 0 never shows up as MinRange 0.
                if (AttributeType.Syntax.Type is not (SyntaxType.CaseExactString or SyntaxType.Url))
                {
                    if (AttributeType.RangeLower.HasValue)
                    {
                        if (AttributeType.RangeLower.Value != 0)
                            dto.MinRange = AttributeType.RangeLower;
                    }

                    if (AttributeType.RangeUpper.HasValue)
                    {
                        if (AttributeType.RangeUpper.Value != 0)
                            dto.MaxRange = AttributeType.RangeUpper;
                    }
                }

                // Each side of an explicit Range replaces the schema bound only when that side has
                // a value.
                if (Range.HasValue)
                {
                    if (Range.Value.Min.HasValue)
                        dto.MinRange = Range.Value.Min.Value;

                    if (Range.Value.Max.HasValue)
                        dto.MaxRange = Range.Value.Max.Value;
                }

                // Only the first value-length constraint is used, and zero min or max lengths
                // again count as unset.
                var lengthConstraint = Constraints?.FirstOrDefault(x => x.Type == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH)
                    as IAdmValueLengthConstraint;

                if (lengthConstraint != null)
                {
                    if (lengthConstraint.MinLength != 0)
                        dto.MinRange = lengthConstraint.MinLength;

                    if (lengthConstraint.MaxLength != 0)
                        dto.MaxRange = lengthConstraint.MaxLength;
                }

                return dto;
            }

            /// <summary>
            /// Returns the allowed-values list: explicit PredefinedValues first, else the values of
            /// the first value-range constraint. Null means no list to offer, while an empty array
            /// means the constraint lists nothing.
            /// </summary>
            private DirectoryValueDto[]? GetPredefinedValues()
            {
                if (PredefinedValues is not null)
                {
                    var converter = session.GetValueConvertor(AttributeType);

                    return Array.ConvertAll(PredefinedValues, converter.ToDto);
                }

                if (Constraints is null || Constraints.Length == 0)
                    return null;

                foreach (var constraint in Constraints)
                {
                    if (constraint.Type == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE)
                    {
                        var rcnstr = (IAdmValueRangeConstraint)constraint;

                        if (rcnstr.AreValuesDenied)
                        {
                            // Unable to convert denied values to allowed
                            return null;
                        }

                        // A range constraint whose Values is not an object array yields an empty
                        // list rather than null.
                        if (rcnstr.Values is not object[] values)
                        {
                            return Array.Empty<DirectoryValueDto>();
                        }

                        var converter = session.GetValueConvertor(AttributeType);

                        return Array.ConvertAll(values, converter.ToDto);
                    }
                }

                return null;
            }

            /// <summary>
            /// Fills one error slot per value index in the caller's array, clearing it first so
            /// errors from earlier runs vanish; the array must be at least as long as the value
            /// list. Empty values and properties without constraints are never checked, and the
            /// first failing constraint decides the error for that index.
            /// </summary>
            public void ValidateAll(IReadOnlyList<object?> values, DirectoryValueFormatErrorDto[] errors)
            {
                Array.Clear(errors, 0, errors.Length);

                for (int i = 0; i < values.Count; i++)
                {
                    var val = PrepareValueForValidation(values[i]);

                    if (IsValueEmpty(val) || Constraints is null)
                        continue;

                    foreach (IAdmPropertyPatternConstraint constraint in Constraints)
                    {
                        // Each constraint is treated as a validator provider and asked for a
                        // validator bound to this attribute name.
                        var ctrtV = (IValueValidatorProvider)constraint;

                        if (!ctrtV.GetValidator(AttributeType.Name).Validate(val, out var valErr))
                        {
                            errors[i] = valErr;

                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Null and empty strings count as empty; whitespace strings and non-string values do
            /// not.
            /// </summary>
            private static bool IsValueEmpty(object? value)
            {
                if (value is null)
                    return true;

                if (value is string s && string.IsNullOrEmpty(s))
                    return true;

                return false;
            }

            /// <summary>
            /// For email-syntax properties only the part before the last '@' is validated, so 'a@b'
            /// is checked as 'a'. Other syntaxes and non-string values pass through unchanged.
            /// </summary>
            private object? PrepareValueForValidation(object? value)
            {
                if (AttributeType.Syntax.Type is not SyntaxType.Email)
                    return value;

                if (value is not string stringValue)
                    return value;

                return EmailValue.Parse(stringValue).Username;
            }
        }

        /// <summary>
        /// AllowValuesRemove lets a shorter new list shrink the stored one; ResetDirty leaves the
        /// result not dirty even when values were written.
        /// </summary>
        [Flags]
        private enum ApplyModificationOptions
        {
            None = 0,
            AllowValuesRemove = 1,
            ResetDirty = 2
        }

        /// <summary>
        /// A null side means that bound is not set.
        /// </summary>
        private struct PropertyValueRange
        {
            public int? Min { get; init; }
            public int? Max { get; init; }
        }

        /// <summary>
        /// One outgoing dependency edge: when the owning property changes, Property may need its
        /// value regenerated, its info rebuilt, or both.
        /// </summary>
        private readonly struct PropertyDependency
        {
            public string Property { get; }
            public PropertyDependencyActions Actions { get; }

            public PropertyDependency(string property, PropertyDependencyActions actions)
            {
                Property = property;
                Actions = actions;
            }
        }

        [Flags]
        private enum PropertyDependencyActions
        {
            None = 0,
            UpdateValue = 1,
            UpdatePropertyInfo = 2
        }

        /// <summary>
        /// Converts between raw directory values, client DTOs and the form kept in
        /// PropertyValuesState; the separate state form lets binary values be held as blob ids
        /// instead of byte arrays.
        /// </summary>
        private interface IValueConverter
        {
            DirectoryValueDto ToDto(object? value);
            object? FromDto(DirectoryValueDto dto);
            object? ToStateValue(object? value);
            object? FromStateValue(object? stateValue);
        }

        /// <summary>
        /// Values of one property as three parallel arrays of equal length: stored value, USN and
        /// format error. The indexer and enumeration hand back raw values through the converter, so
        /// callers never see the stored form.
        /// </summary>
        private class PropertyValuesState
          : IReadOnlyList<object?>
        {
            private readonly IValueConverter valueConverter;
            private object?[] values;
            private int[] usns;
            private DirectoryValueFormatErrorDto?[] errors;
            /// <summary>
            /// Marks values that the client changed or that must be written; values loaded through
            /// SetValues start clean.
            /// </summary>
            private bool dirty;

            /// <summary>
            /// Converts incoming raw values into stored form. Null usns or errors become
            /// zero-filled or null-filled arrays of the same length; passed arrays are kept as they
            /// are, not copied.
            /// </summary>
            public PropertyValuesState(
                IValueConverter valueConverter,
                object?[] values,
                int[]? usns,
                DirectoryValueFormatErrorDto?[]? errors)
            {
                this.valueConverter = valueConverter;
                this.values = Array.ConvertAll(values, valueConverter.ToStateValue);

                if (usns is null)
                {
                    this.usns = new int[this.values.Length];
                }
                else
                {
                    this.usns = usns;
                }

                if (errors is null)
                {
                    this.errors = new DirectoryValueFormatErrorDto[this.values.Length];
                }
                else
                {
                    this.errors = errors;
                }
            }

            /// <summary>
            /// Gives every value the same USN; SetValues uses this with USN 0 for values loaded
            /// from the directory.
            /// </summary>
            public PropertyValuesState(
                IValueConverter valueConverter,
                object?[] values,
                int usn)
                : this(valueConverter, values, null, null)
            {
                for (int i = 0; i < Usns.Length; i++) Usns[i] = usn;
            }

            #region IReadOnlyList<object?>

            /// <summary>
            /// The converter runs on every read, so for binary values each access looks up blob
            /// storage and returns null for an id it no longer knows.
            /// </summary>
            public object? this[int index]
                => valueConverter.FromStateValue(values[index]);

            public int Count => values.Length;

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public IEnumerator<object?> GetEnumerator()
            {
                foreach (var value in values)
                {
                    yield return valueConverter.FromStateValue(value);
                }
            }

            #endregion

            public int[] Usns => usns;

            public DirectoryValueFormatErrorDto?[] Errors => errors;

            public bool Dirty
            {
                get => dirty;
                set => dirty = value;
            }

            /// <summary>
            /// Merges client values index by index and returns the indexes actually written. A new
            /// value wins when its USN is at least the stored one, indexes beyond the old count are
            /// always taken, and without AllowValuesRemove old values beyond the new list are kept.
            /// Example: stored USNs [3,5], new USNs [4,4,4], no removal: index 0 taken, index 1
            /// kept, index 2 appended, result [0,2].
            /// </summary>
            public IList<int> ApplyModifications(object?[] newValues, int[] newUsns, ApplyModificationOptions options)
            {
                // An empty list changes nothing even with AllowValuesRemove; clearing is done by
                // sending a single null value, as EnsureMailValueValid does.
                if (newValues.Length == 0)
                    return Array.Empty<int>();

                int valueCount;

                if ((options & ApplyModificationOptions.AllowValuesRemove) != 0)
                {
                    valueCount = newValues.Length;
                }
                else
                {
                    valueCount = Math.Max(Count, newValues.Length);
                }

                // Single-value path: the whole value is replaced only when the new USN is not
                // older, and the shared index array holding 0 is returned.
                if (valueCount == 1)
                {
                    if (newUsns[0] < Usns[0])
                        return Array.Empty<int>();

                    // Collapses the arrays to one slot when the stored list had some other length.
                    if (Count != 1)
                    {
                        this.values = new object[1];
                        this.usns = new int[1];
                        this.errors = new DirectoryValueFormatErrorDto[1];
                    }

                    this.values[0] = valueConverter.ToStateValue(newValues[0]);
                    Usns[0] = newUsns[0];
                    Errors[0] = null;
                    // Any accepted write sets Dirty unless ResetDirty is given; a rejected write
                    // leaves it as it was.
                    dirty = ((options & ApplyModificationOptions.ResetDirty) == 0);

                    return singleIndexArray;
                }

                object?[] values;
                int[] usns;
                DirectoryValueFormatErrorDto?[] errors;

                // Same length reuses the existing arrays; each index reads only its own old entry
                // before writing it, so writing in place loses nothing.
                if (valueCount == Count)
                {
                    values = this.values;
                    usns = this.usns;
                    errors = this.errors;
                }
                else
                {
                    values = new object?[valueCount];
                    usns = new int[valueCount];
                    errors = new DirectoryValueFormatErrorDto[valueCount];
                }

                List<int> modifiedIndexes = new();

                for (int i = 0; i < valueCount; i++)
                {
                    // Index past the old list: a new value, taken without a USN check.
                    if (i >= Count)
                    {
                        values[i] = valueConverter.ToStateValue(newValues[i]);
                        usns[i] = newUsns[i];
                        errors[i] = null;

                        modifiedIndexes.Add(i);
                    }
                    else if (i >= newValues.Length)
                    {
                        values[i] = this.values[i];
                        usns[i] = this.usns[i];
                        errors[i] = this.errors[i];
                    }
                    else if (newUsns[i] >= Usns[i])
                    {
                        values[i] = valueConverter.ToStateValue(newValues[i]);
                        usns[i] = newUsns[i];
                        errors[i] = null;

                        modifiedIndexes.Add(i);
                    }
                    else
                    {
                        values[i] = this.values[i];
                        usns[i] = this.usns[i];
                        errors[i] = this.errors[i];
                    }
                }

                this.values = values;
                this.usns = usns;
                this.errors = errors;

                // Dirty is left untouched when no index was taken.
                if (modifiedIndexes.Count > 0)
                {
                    dirty = ((options & ApplyModificationOptions.ResetDirty) == 0);
                }

                return modifiedIndexes;
            }

            public void ClearErrors()
            {
                Array.Clear(Errors, 0, Errors.Length);
            }

            /// <summary>
            /// Snapshot for the client; errors and USNs are cloned so later edits don't change a
            /// DTO already handed out.
            /// </summary>
            public PropertyValuesDto ToDto(string propertyName)
            {
                return new PropertyValuesDto
                {
                    PropertyName = propertyName,
                    Values = Array.ConvertAll(values, v => valueConverter.ToDto(valueConverter.FromStateValue(v))),
                    Errors = (DirectoryValueFormatErrorDto?[])Errors.Clone(),
                    Usns = (int[])Usns.Clone(),
                    Dirty = dirty
                };
            }

            /// <summary>
            /// True when every USN is 0, the stamp of values loaded or reset from the directory; an
            /// empty list also counts as original.
            /// </summary>
            public bool AllValuesOriginal()
            {
                return usns.All(usn => usn == 0);
            }
        }

        /// <summary>
        /// Lets the value reference resolver read current session values. It takes the state lock
        /// itself; C# locks are reentrant, so calls made while a public member already holds the
        /// lock proceed. Null values are dropped, and a property without session values returns
        /// null.
        /// </summary>
        private class SessionPropertyValueRetriever : PropertyValueRetriever
        {
            private readonly SessionState state;

            public SessionPropertyValueRetriever(SessionState state)
            {
                this.state = state;
            }

            public override object?[]? GetPropertyValues(string propertyName)
            {
                lock (state)
                {
                    if (!state.Values.TryGetValue(propertyName, out PropertyValuesState? valueState))
                        return null;

                    var values = new List<object?>(valueState.Count);

                    foreach (var value in valueState)
                    {
                        if (value is null)
                            continue;

                        values.Add(value);
                    }

                    return values.ToArray();
                }
            }
        }

        private class DefaultValueConverter : IValueConverter
        {
            /// <summary>
            /// One converter per syntax shared by all sessions in the process, guarded by locking
            /// the dictionary itself.
            /// </summary>
            private static readonly Dictionary<SyntaxType, DefaultValueConverter> converters = new();

            private readonly SyntaxType syntaxType;

            private DefaultValueConverter(SyntaxType syntaxType)
            {
                this.syntaxType = syntaxType;
            }

            /// <summary>
            /// Any conversion exception is swallowed, so one unconvertible value yields an Unknown
            /// DTO instead of failing the whole list being built.
            /// </summary>
            public DirectoryValueDto ToDto(object? value)
            {
                try
                {
                    return DirectoryPropertyValueConverter.ToDto(value, syntaxType);
                }
                catch (Exception)
                {
                    // Return empty DTO on conversion failure
                    return new DirectoryValueDto
                    {
                        Type = DirectoryValueType.Unknown,
                        Value = null
                    };
                }
            }

            public object? FromDto(DirectoryValueDto dto)
            {
                return DirectoryPropertyValueConverter.FromDto(dto, syntaxType, null);
            }

            /// <summary>
            /// For syntaxes handled here the stored form is the raw value itself.
            /// </summary>
            public object? ToStateValue(object? value)
            {
                return value;
            }

            public object? FromStateValue(object? stateValue)
            {
                return stateValue;
            }

            /// <summary>
            /// Creates the converter for a syntax on first request and returns the same instance
            /// afterwards.
            /// </summary>
            public static DefaultValueConverter GetFor(SyntaxType syntaxType)
            {
                lock (converters)
                {
                    if (!converters.TryGetValue(syntaxType, out DefaultValueConverter? converter))
                    {
                        converter = new DefaultValueConverter(syntaxType);

                        converters.Add(syntaxType, converter);
                    }

                    return converter;
                }
            }
        }

        /// <summary>
        /// Maps DateTime.MinValue, which stands for a sync that never happened, to a 'never'
        /// timestamp and back; other times pass through as specific timestamps.
        /// </summary>
        private class O365LastSyncTimeValueConverter : IValueConverter
        {
            public DirectoryValueDto ToDto(object? value)
            {
                if (value is null)
                {
                    return DirectoryPropertyValueConverter.ToDto(null, SyntaxType.Timestamp);
                }

                // Non-null values are expected to be DateTime; anything else throws
                // InvalidCastException here.
                DateTime timestamp = (DateTime)value;

                if (timestamp == DateTime.MinValue)
                {
                    return new DirectoryValueDto()
                    {
                        Type = DirectoryValueType.Timestamp,
                        Value = new TimestampDto(TimestampKind.Never)
                    };
                }
                
                return new DirectoryValueDto()
                {
                    Type = DirectoryValueType.Timestamp,
                    Value = new TimestampDto(timestamp)
                };
            }

            public object? FromDto(DirectoryValueDto dto)
            {
                if (dto is null || dto.Value is null)
                {
                    return null;
                }

                var timestamp = (TimestampDto)dto.Value!;

                // Any non-specific kind, such as Never, becomes DateTime.MinValue, which ToDto
                // maps back to Never.
                if (timestamp.Kind != TimestampKind.Specific)
                {
                    return DateTime.MinValue;
                }

                return timestamp.SpecificValue;
            }

            public object? ToStateValue(object? value)
            {
                return value;
            }

            public object? FromStateValue(object? stateValue)
            {
                return stateValue;
            }
        }

        /// <summary>
        /// Binary values live in blob storage; the session keeps only BlobIds, and DTOs carry a
        /// preview plus the id so the client can fetch the full bytes through GetBlobValue.
        /// </summary>
        private class BinaryBlobValueConverter : IValueConverter
        {
            private readonly BlobStorage blobStorage;

            public BinaryBlobValueConverter(BlobStorage blobStorage)
            {
                this.blobStorage = blobStorage;
            }

            public DirectoryValueDto ToDto(object? value)
            {
                if (value is null)
                {
                    return new DirectoryValueDto
                    {
                        Type = DirectoryValueType.Unknown,
                        Value = null
                    };
                }

                // Storing is deduplicated by content hash, so repeated ToDto calls for the same
                // bytes get the existing id; no size limit is checked for values that did not come
                // from a client upload.
                var blobId = blobStorage.AddValue((byte[])value, false);
                var dto = (BinaryBlobDto)DirectoryPropertyValueConverter.ToDtoValue(value, SyntaxType.Binary);

                // The id string is the 48-character hex form of the BlobId, which FromDto and
                // GetBlobValue parse back.
                dto.Id = blobId.ToString();
                dto = dto.ToPreview();

                return new DirectoryValueDto
                {
                    Type = DirectoryValueType.BinaryBlob,
                    Value = dto
                };
            }

            /// <summary>
            /// Resolves a client DTO: a known blob id wins, else inline Data is used, and a DTO
            /// with neither throws ArgumentException. A null Value means no value.
            /// </summary>
            public object? FromDto(DirectoryValueDto dto)
            {
                if (dto.Value is null)
                {
                    return null;
                }

                var bbDto = (BinaryBlobDto)dto.Value;

                if (bbDto.Id is not null)
                {
                    if (BlobId.TryParse(bbDto.Id, out var blobId))
                    {
                        if (blobStorage.TryGet(blobId, out var binaryValue))
                        {
                            return binaryValue;
                        }
                    }
                }

                if (bbDto.Data is not null)
                {
                    return bbDto.Data;
                }

                throw new ArgumentException();
            }

            public object? ToStateValue(object? value)
            {
                if (value is null)
                {
                    return null;
                }

                // Stores the bytes and keeps the id as the state value; repeated content reuses
                // the earlier id.
                return blobStorage.AddValue((byte[])value, checkSizeLimit: false);
            }

            public object? FromStateValue(object? stateValue)
            {
                if (stateValue is null)
                {
                    return null;
                }

                // An id no longer present in storage reads as null.
                if (!blobStorage.TryGet((BlobId)stateValue, out var binaryValue))
                {
                    return null;
                }

                return binaryValue;
            }
        }

        /// <summary>
        /// Identifies a blob by a 64-bit FNV hash of its content plus a random GUID. It is
        /// serialized as 24 bytes, 8 of hash then 16 of GUID, written as hex, so its string form is
        /// 48 characters.
        /// </summary>
        private readonly struct BlobId : IEquatable<BlobId>
        {
            private const int valueHashSize = sizeof(long);
            private const int idSize = 16;
            /// <summary>
            /// 8 + 16 = 24 bytes; TryParse expects hex strings of twice that, 48 characters.
            /// </summary>
            private const int binarySize = valueHashSize + idSize;

            /// <summary>
            /// BlobStorage compares only this part to find an earlier blob with the same content.
            /// </summary>
            public long ValueHash { get; }
            private Guid Id { get; }

            private BlobId(long valueHash, Guid id)
            {
                ValueHash = valueHash;
                Id = id;
            }

            public bool Equals(BlobId other)
            {
                return ValueHash == other.ValueHash && Id.Equals(other.Id);
            }

            public override bool Equals(object? obj)
            {
                return obj is BlobId realObj && Equals(realObj);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(ValueHash, Id);
            }

            public override string ToString()
            {
                return Transform.ToHexString(ToBytes());
            }

            /// <summary>
            /// Throws FormatException when the decoded bytes are too short; errors from hex
            /// decoding itself propagate.
            /// </summary>
            public static BlobId Parse(string str)
            {
                if (!TryReadFrom(Transform.FromHexString(str), out var result))
                {
                    throw new FormatException();
                }

                return result;
            }

            /// <summary>
            /// Rejects empty strings and any length other than 48 before decoding, so only invalid
            /// hex characters can reach the catch below.
            /// </summary>
            public static bool TryParse(string? str, out BlobId blobId)
            {
                if (string.IsNullOrEmpty(str))
                {
                    blobId = default;

                    return false;
                }

                if (str.Length != (2 * binarySize))
                {
                    blobId = default;

                    return false;
                }

                byte[] bytes;

                try
                {
                    bytes = Transform.FromHexString(str);
                }
                catch (ArgumentException)
                {
                    blobId = default;

                    return false;
                }

                return TryReadFrom(bytes, out blobId);
            }

            /// <summary>
            /// Every call draws a fresh GUID, so two ids for equal bytes differ unless storage
            /// hands back the earlier one.
            /// </summary>
            public static BlobId CreateFor(byte[] value)
            {
                return new BlobId(Fnv64.GetHash(value), Guid.NewGuid());
            }

            /// <summary>
            /// Hash in machine byte order at offset 0, GUID bytes at offset 8; TryReadFrom reads
            /// the same layout.
            /// </summary>
            private byte[] ToBytes()
            {
                var bytes = new byte[binarySize];

                BitConverter.TryWriteBytes(bytes.AsSpan(0), ValueHash);
                Id.ToByteArray().CopyTo(bytes, valueHashSize);

                return bytes;
            }

            /// <summary>
            /// Fails only for inputs shorter than 24 bytes; the GUID is built from the bytes from
            /// offset 8 on.
            /// </summary>
            private static bool TryReadFrom(byte[] bytes, out BlobId result)
            {
                if (bytes.Length < binarySize)
                {
                    result = default;

                    return false;
                }

                long valueHash = BitConverter.ToInt64(bytes, 0);
                Guid id = new Guid(bytes.AsSpan(8).ToArray());

                result = new BlobId(valueHash, id);

                return true;
            }
        }

        /// <summary>
        /// Session-scoped blob store: values under 1 MB stay in memory, larger ones are written to
        /// a per-session folder under one shared root folder. It deduplicates by content hash and
        /// enforces the per-value and per-session size limits only when the caller asks for it,
        /// which client uploads do.
        /// </summary>
        private sealed class BlobStorage : IDisposable
        {
            private const int fileSizeLimit = 1024 * 1024 * 1024; // 1 GB
            private const long sessionSizeLimit = 10L * fileSizeLimit; // 10 GB
            private const int smallFileSizeLimit = 1 * 1024 * 1024; // 1 MB
            private const int errorDsSizeLimitExceeded = 8227;

            private const string rootDirName = "EditDirectoryValuesSessionBlobs";

            /// <summary>
            /// Guards one-time creation of the shared root folder across all sessions in the
            /// process.
            /// </summary>
            private static readonly object createRootDirSyncRoot = new object();
            /// <summary>
            /// Set once per process, after the root folder exists and its existing subfolders have
            /// been removed.
            /// </summary>
            private static string? rootDir;

            /// <summary>
            /// Content hash to the first id stored with it; AddValue uses it to return an existing
            /// id for repeated content.
            /// </summary>
            private readonly Dictionary<long, BlobId> hash2IdMap = new();
            /// <summary>
            /// Sizes of all stored blobs. Membership here decides which ids exist, and the sum of
            /// the sizes drives the session limit.
            /// </summary>
            private readonly Dictionary<BlobId, int> id2SizeMap = new();
            /// <summary>
            /// In-memory copies of blobs under 1 MB; larger blobs exist only on disk.
            /// </summary>
            private readonly Dictionary<BlobId, byte[]> smallBlobsMap = new();
            private readonly string baseDirPath;

            private readonly object syncRoot = new object();

            /// <summary>
            /// Root setup runs here, but the per-session folder is only created when the first
            /// large blob is saved.
            /// </summary>
            public BlobStorage(string sessionId)
            {
                EnsureRootDirInitialized();

                baseDirPath = BuildBaseDirPath(sessionId);
            }

            /// <summary>
            /// Deletes this session's folder and every file in it; any failure is swallowed, so
            /// disposal does not throw.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    if (System.IO.Directory.Exists(baseDirPath))
                    {
                        System.IO.Directory.Delete(baseDirPath, true);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            /// <summary>
            /// Returns an id for the bytes, reusing the id of earlier content with the same hash.
            /// With checkSizeLimit, a value over 1 GB, or an addition that would push the session
            /// total past 10 GB, throws a COM exception carrying the size-limit error; the total
            /// check is skipped for repeated content.
            /// </summary>
            public BlobId AddValue(byte[] value, bool checkSizeLimit)
            {
                if (checkSizeLimit && value.Length > fileSizeLimit)
                {
                    throw CreateSizeLimitException();
                }

                // The id is created outside the lock; when content was seen before only its hash
                // is used and the new GUID is discarded.
                var blobId = BlobId.CreateFor(value);

                lock (syncRoot)
                {
                    if (hash2IdMap.TryGetValue(blobId.ValueHash, out var existingBlobId))
                    {
                        return existingBlobId;
                    }

                    if (checkSizeLimit)
                    {
                        // Sizes are summed as long so totals past the int range don't overflow;
                        // for example 9.5 GB already stored plus a 600 MB upload exceeds 10 GB and
                        // is refused.
                        if (id2SizeMap.Sum(pair => (long)pair.Value) + value.Length > sessionSizeLimit)
                        {
                            throw CreateSizeLimitException();
                        }
                    }

                    hash2IdMap.Add(blobId.ValueHash, blobId);
                    id2SizeMap.Add(blobId, value.Length);

                    // The threshold is strict, so a value of exactly 1 MB goes to disk.
                    if (value.Length < smallFileSizeLimit)
                    {
                        smallBlobsMap[blobId] = value;
                    }
                    else
                    {
                        SaveBlobToFile(blobId, value);
                    }
                }

                return blobId;
            }

            /// <summary>
            /// Returns the hex ids of all stored blobs in map order.
            /// </summary>
            public string[] GetAllIds()
            {
                lock (syncRoot)
                {
                    var allIds = new string[id2SizeMap.Count];
                    int i = 0;

                    foreach (var kvp in id2SizeMap)
                    {
                        allIds[i] = kvp.Key.ToString();

                        i++;
                    }

                    return allIds;
                }
            }

            /// <summary>
            /// An id unknown to the size map fails without touching disk; known ids are looked up
            /// in memory first and then on disk.
            /// </summary>
            public bool TryGet(BlobId blobId, out byte[]? value)
            {
                lock (syncRoot)
                {
                    if (!id2SizeMap.ContainsKey(blobId))
                    {
                        value = null;

                        return false;
                    }

                    if (smallBlobsMap.TryGetValue(blobId, out value))
                    {
                        return true;
                    }

                    if (TryLoadBlobFromFile(blobId, out value))
                    {
                        return true;
                    }

                    value = null;

                    return false;
                }
            }

            public bool HasValue(BlobId blobId)
            {
                lock (syncRoot)
                {
                    return id2SizeMap.ContainsKey(blobId);
                }
            }

            /// <summary>
            /// Reads rootDir, so EnsureRootDirInitialized must run first, as the constructor
            /// ensures.
            /// </summary>
            private static string BuildBaseDirPath(string sessionId)
            {
                string safeFileOrDirName = EnsureFileOrDirNameSafe(sessionId);

                return Path.Combine(rootDir!, safeFileOrDirName);
            }

            /// <summary>
            /// Replaces every char other than ASCII letters, digits, '-' and '_' with '-', keeping
            /// the length; for example 'a/b.c' becomes 'a-b-c'. Input that already passes is
            /// returned as is.
            /// </summary>
            private static string EnsureFileOrDirNameSafe(string input)
            {
                if (input.All(IsCharValidForDirOrFileName))
                {
                    return input;
                }

                var sb = new StringBuilder(input);

                for (int i = 0; i < sb.Length; ++i)
                {
                    if (!IsCharValidForDirOrFileName(sb[i]))
                    {
                        sb[i] = '-';
                    }
                }

                return sb.ToString();
            }

            private static bool IsCharValidForDirOrFileName(char c)
            {
                return char.IsAsciiLetterOrDigit(c) || c == '-' || c == '_';
            }

            /// <summary>
            /// Double-checked initialization: the first caller in the process creates the root
            /// folder or, if it exists, deletes every subfolder already in it, ignoring ones it
            /// can't delete. The memory barrier orders this folder work before rootDir is
            /// published, so threads that see it non-null skip the lock.
            /// </summary>
            private static void EnsureRootDirInitialized()
            {
                if (rootDir is not null)
                {
                    return;
                }

                lock (createRootDirSyncRoot)
                {
                    if (rootDir is not null)
                    {
                        return;
                    }

                    string value = Path.Combine(AdaxesEnvironment.GetTempApplicationDataDirectory(true), rootDirName);

                    if (!System.IO.Directory.Exists(value))
                    {
                        System.IO.Directory.CreateDirectory(value);
                    }
                    else
                    {
                        foreach (var subDir in System.IO.Directory.GetDirectories(value))
                        {
                            try
                            {
                                System.IO.Directory.Delete(subDir, true);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                    }

                    Thread.MemoryBarrier();

                    rootDir = value;
                }
            }

            /// <summary>
            /// Wraps the Win32 size-limit code as an HRESULT and builds the matching COM exception.
            /// </summary>
            private Exception CreateSizeLimitException()
            {
                return new ComExceptionBuilder(ComHresult.FromWin32(errorDsSizeLimitExceeded)).CreateException();
            }

            /// <summary>
            /// Creates the session folder on demand, since the constructor only computes its path;
            /// the file is named after the blob id.
            /// </summary>
            private void SaveBlobToFile(BlobId blobId, byte[] value)
            {
                System.IO.Directory.CreateDirectory(baseDirPath);

                using var fileStream = File.OpenWrite(BuildFilePath(blobId));

                fileStream.Write(value, 0, value.Length);
            }

            /// <summary>
            /// Reads the whole file into a new array sized to the file length; a missing file fails
            /// the lookup.
            /// </summary>
            private bool TryLoadBlobFromFile(BlobId blobId, out byte[]? value)
            {
                var filePath = BuildFilePath(blobId);

                if (!File.Exists(filePath))
                {
                    value = null;

                    return false;
                }

                using var fileStream = File.OpenRead(filePath);

                value = new byte[fileStream.Length];
                fileStream.Read(value, 0, value.Length);

                return true;
            }

            /// <summary>
            /// File name is the blob id's hex form with '.dat' appended, inside the session folder.
            /// </summary>
            private string BuildFilePath(BlobId blobId)
            {
                var safeFileName = EnsureFileOrDirNameSafe(blobId.ToString()) + ".dat";

                return Path.Combine(baseDirPath, safeFileName);
            }
        }

        /// <summary>
        /// Inputs shared by one InitProperties pass: schema-required names, names the caller may
        /// modify and names with pending sync (both only in update mode), the dependency map, and
        /// whether new properties are implicit.
        /// </summary>
        private class InitPropertiesContext
        {
            public ISet<string>? RequiredProps { get; set; }
            public ISet<string>? AllowedToModifyProps { get; set; }
            public PropertyDependencyBuilder DependenciesBuilder { get; init; } = default!;
            public ISet<string>? SyncPendingProperties { get; set; }
            public bool ImplicitProps { get; init; }
        }

        /// <summary>
        /// Map from a property to the properties that depend on it, with the actions each needs;
        /// names compare case-insensitively and repeated edges merge their flags.
        /// </summary>
        private class PropertyDependencyBuilder
        {
            private readonly Dictionary<string, Dictionary<string, PropertyDependencyActions>> map
                = new(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Example: adding (A, B, UpdateValue) and then (A, B, UpdatePropertyInfo) leaves a
            /// single A to B edge carrying both flags.
            /// </summary>
            public void AddDependency(string property, string dependentProperty, PropertyDependencyActions actions)
            {
                if (!map.TryGetValue(property, out var dependenciesMap))
                {
                    dependenciesMap = new Dictionary<string, PropertyDependencyActions>(StringComparer.OrdinalIgnoreCase);

                    map.Add(property, dependenciesMap);
                }

                if (!dependenciesMap.TryGetValue(dependentProperty, out var currentDepActions))
                {
                    dependenciesMap.Add(dependentProperty, actions);
                }
                else
                {
                    dependenciesMap[dependentProperty] = currentDepActions | actions;
                }
            }

            // Goes through the dependencies map and adds indirect dependencies.
            // E.g. if property A depends on property B, and property B depend on
            // property C, we need to add direct dependency - property A depends
            // on property C.

            public void BuildIndirectDependencies()
            {
                // Only UpdateValue edges are followed, because a regenerated value of B can in
                // turn change what depends on B. Each round merges B's dependents into A's map and
                // queues those that just gained UpdateValue, so the loop ends even with cycles
                // once no flags are new. Example: A to B value and B to C info gives A to C info,
                // and C is not followed further.
                foreach (var kvp in map)
                {
                    var toCheck = new List<string>(kvp.Value.Keys.Count);

                    foreach (var dependPair in kvp.Value)
                    {
                        if ((dependPair.Value & PropertyDependencyActions.UpdateValue) != 0)
                        {
                            toCheck.Add(dependPair.Key);
                        }
                    }

                    while (toCheck.Count > 0)
                    {
                        var notYetResolved = new List<string>();

                        foreach (var prop in toCheck)
                        {
                            if (!map.TryGetValue(prop, out var dependenciesMap))
                            {
                                continue;
                            }

                            foreach (var dependPair in dependenciesMap)
                            {
                                // A missing entry reads as None, so the merged flags then come
                                // only from the indirect edge.
                                kvp.Value.TryGetValue(dependPair.Key, out var depsOfDeps);

                                var updatedActions = depsOfDeps | dependPair.Value;

                                if ((depsOfDeps & PropertyDependencyActions.UpdateValue) == 0
                                    && (updatedActions & PropertyDependencyActions.UpdateValue) != 0)
                                {
                                    notYetResolved.Add(dependPair.Key);
                                }

                                kvp.Value[dependPair.Key] = updatedActions;
                            }
                        }

                        toCheck = notYetResolved;
                    }
                }
            }

            /// <summary>
            /// Null when the property has no dependents, which lets callers skip all dependency
            /// work.
            /// </summary>
            public PropertyDependency[]? BuildForProperty(string property)
            {
                if (!map.TryGetValue(property, out var dependenciesMap) || dependenciesMap.Count == 0)
                {
                    return null;
                }

                var result = new PropertyDependency[dependenciesMap.Count];
                int i = 0;

                foreach (var kvp in dependenciesMap)
                {
                    result[i] = new PropertyDependency(kvp.Key, kvp.Value);

                    i++;
                }

                return result;
            }
        }

        /// <summary>
        /// Collects which properties' values and info changed during one client call, then Build
        /// reads their current state into the result. It reads session state directly, so it is
        /// used under the state lock as all callers do.
        /// </summary>
        private class SetPropertyValuesResultBuilder
        {
            private readonly EditDirectoryValuesSession session;
            private readonly HashSet<string> propsWithUpdatedValues = new(StringComparer.OrdinalIgnoreCase);

            private HashSet<string>? propsToRebuild;

            public SetPropertyValuesResultBuilder(EditDirectoryValuesSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Always records the property itself; dependents are added only for actions present
            /// both in the request and on the edge. Example: with UpdatePropertyInfo alone, as
            /// ResetModifications passes, an edge flagged only UpdateValue adds nothing.
            /// </summary>
            public void AddUpdatedProperty(PropertyState property, PropertyDependencyActions dependenciesToAdd)
            {
                propsWithUpdatedValues.Add(property.AttributeType.Name);

                if (property.Dependencies is not null && dependenciesToAdd != PropertyDependencyActions.None)
                {
                    foreach (var depProperty in property.Dependencies)
                    {
                        if ((dependenciesToAdd & PropertyDependencyActions.UpdateValue) != 0
                            && (depProperty.Actions & PropertyDependencyActions.UpdateValue) != 0)
                        {
                            propsWithUpdatedValues.Add(depProperty.Property);
                        }

                        if ((dependenciesToAdd & PropertyDependencyActions.UpdatePropertyInfo) != 0
                            && (depProperty.Actions & PropertyDependencyActions.UpdatePropertyInfo) != 0)
                        {
                            if (propsToRebuild is null)
                            {
                                propsToRebuild = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            }

                            propsToRebuild.Add(depProperty.Property);
                        }
                    }
                }
            }

            /// <summary>
            /// Names without stored values are skipped. Properties needing an info rebuild first go
            /// through the chain's UpdateProperty; implicit ones are refreshed but not reported,
            /// and PropsToSet is sent, possibly empty, once any rebuild was requested.
            /// </summary>
            public SetPropertyValuesResultDto Build()
            {
                var valuesDto = new List<PropertyValuesDto>(propsWithUpdatedValues.Count);

                foreach (var propToSet in propsWithUpdatedValues)
                {
                    if (session.state.Values.TryGetValue(propToSet, out var valuesState))
                    {
                        valuesDto.Add(valuesState.ToDto(propToSet));
                    }
                }

                UpdatedPropertiesInfoDto? updatedPropsInfo = null;

                if (propsToRebuild is not null)
                {
                    var propsInfoToSet = new List<PropertyInfoDto>();

                    foreach (var propToRebuild in propsToRebuild)
                    {
                        if (session.state.Properties.TryGetValue(propToRebuild, out var propState))
                        {
                            session.propertyHandler.UpdateProperty(propState);

                            if (!propState.Implicit)
                                propsInfoToSet.Add(propState.GetPropertyDto());
                        }
                    }

                    updatedPropsInfo = new UpdatedPropertiesInfoDto
                    {
                        PropsToSet = propsInfoToSet.ToArray()
                    };
                }

                return new SetPropertyValuesResultDto
                {
                    UpdatedValues = valuesDto.ToArray(),
                    UpdatedProperties = updatedPropsInfo
                };
            }
        }

        /// <summary>
        /// Chain of responsibility: each handler overrides what concerns its properties and passes
        /// the rest to Next. DefaultPropertyHandler ends the chain with Next null, so it overrides
        /// every virtual member that forwards.
        /// </summary>
        private abstract class PropertyHandler
        {
            protected PropertyHandler(EditDirectoryValuesSession session, PropertyHandler? next)
            {
                Session = session;
                Next = next;
            }

            protected PropertyHandler? Next { get; }
            protected EditDirectoryValuesSession Session { get; }

            public abstract PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context);

            public virtual void InitValueGeneration(
                string property,
                object? valueForGeneration,
                Dictionary<string, object?[]> valueMap,
                ResolveValueReferenceContext context)
            {
                // Forwards unchanged; only handlers that touch value templates override this.
                Next!.InitValueGeneration(property, valueForGeneration, valueMap, context);
            }

            public virtual void AddValueReferenceDependency(
                string property,
                string referencedProperty,
                PropertyDependencyBuilder builder)
            {
                Next!.AddValueReferenceDependency(property, referencedProperty, builder);
            }

            public virtual void AddCustomPropertyDependencies(string property, PropertyDependencyBuilder builder)
            {
                Next!.AddCustomPropertyDependencies(property, builder);
            }

            public virtual void UpdateProperty(PropertyState state)
            {
                Next!.UpdateProperty(state);
            }

            public abstract IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures);

            public virtual void ModifyValues(
                PropertyState propertyState,
                object?[] values,
                int[] usns,
                SetPropertyValuesResultBuilder? resultBuilder)
            {
                Next!.ModifyValues(propertyState, values, usns, resultBuilder);
            }

            public virtual void UpdateDependentValues(
                PropertyState propertyState,
                IDictionary<string, object?[]?> generatedValues,
                int usn)
            {
                Next!.UpdateDependentValues(propertyState, generatedValues, usn);
            }

            public virtual IDictionary<string, object?[]> GetValuesToCopy(IAdmObject copyFrom)
            {
                return Next!.GetValuesToCopy(copyFrom);
            }

            public virtual void ValidateValues(PropertyState property, PropertyValuesState values)
            {
                Next!.ValidateValues(property, values);
            }

            public virtual void InitM365AccountProperties(int usn, SetPropertyValuesResultBuilder resultBuilder)
            {
                Next!.InitM365AccountProperties(usn, resultBuilder);
            }

            /// <summary>
            /// Required is OR-ed, so a pattern can't lift a schema requirement; constraints and
            /// hint are replaced, and help text is set only in help info mode, else cleared.
            /// </summary>
            protected static void InitFromPropertyPatternItem(
                PropertyState propertyState,
                PropertyPatternItem ppItem)
            {
                propertyState.Required |= ppItem.IsPropertyRequired;
                propertyState.Constraints = ppItem.Constraints.ToArray();
                propertyState.Hint = ppItem.Hint;
                propertyState.Help = ppItem.PropertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP
                    ? ppItem.CustomHelpText
                    : null;
            }

            /// <summary>
            /// A property counts as empty when its first value is null or it has none.
            /// </summary>
            protected bool IsPropertyEmpty(string propertyName)
            {
                return GetPropertyValue(propertyName) is null;
            }

            /// <summary>
            /// Returns the first session value. Without a session entry, update mode falls back to
            /// the object's cached value and create mode returns null.
            /// </summary>
            protected object? GetPropertyValue(string propertyName)
            {
                if (!Session.state.Values.TryGetValue(propertyName, out var propertyValuesState))
                {
                    if (Session.mode is EditDirectoryValuesMode.UpdateObject)
                    {
                        return Session.Object.GetPropertyValue<object?>(propertyName, null);
                    }

                    return null;
                }

                if (propertyValuesState.Count == 0)
                {
                    return null;
                }

                return propertyValuesState[0];
            }

            /// <summary>
            /// Unlike GetPropertyValue, falls back to the object in any mode when the property has
            /// no session entry; an empty session list gives null.
            /// </summary>
            protected object?[]? GetPropertyValues(string propertyName)
            {
                if (!Session.state.Values.TryGetValue(propertyName, out var propertyValuesState))
                {
                    return Session.Object.GetPropertyValues(propertyName);
                }

                if (propertyValuesState.Count == 0)
                {
                    return null;
                }

                object?[] values = new object?[propertyValuesState.Count];

                for (int i = 0; i < propertyValuesState.Count; i++)
                {
                    values[i] = propertyValuesState[i];
                }

                return values;
            }
        }

        /// <summary>
        /// Last handler in every chain: generic init, load, modify and validate logic used for all
        /// object kinds.
        /// </summary>
        private class DefaultPropertyHandler : PropertyHandler
        {
            private const int adsErrorPropertyNotFound = unchecked((int)0x8000500D);

            public DefaultPropertyHandler(EditDirectoryValuesSession session)
                : base(session, null)
            {
            }

            /// <summary>
            /// Registers the pattern default as a single-value template; Add throws if the same
            /// name is already in the map.
            /// </summary>
            public override void InitValueGeneration(
                string property,
                object? valueForGeneration,
                Dictionary<string, object?[]> valueMap,
                ResolveValueReferenceContext context)
            {
                valueMap.Add(property, new[] { valueForGeneration });
            }

            /// <summary>
            /// The edge runs from the referenced property to the one holding the reference, so a
            /// change to the referenced value regenerates the referrer.
            /// </summary>
            public override void AddValueReferenceDependency(
                string property,
                string referencedProperty,
                PropertyDependencyBuilder builder)
            {
                builder.AddDependency(referencedProperty, property, PropertyDependencyActions.UpdateValue);
            }

            public override void AddCustomPropertyDependencies(string property, PropertyDependencyBuilder builder)
            {
            }

            /// <summary>
            /// Builds the base state from schema required names, the pattern item, permission and
            /// sync flags when known, and dependents. Some syntaxes add extra data, and a password
            /// whose policy requires a value becomes required.
            /// </summary>
            public override PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context)
            {
                var state = new PropertyState(Session)
                {
                    AttributeType = attributeType,
                    Required = context.RequiredProps!.Contains(attributeType.Name),
                    Implicit = context.ImplicitProps,
                    Usn = Session.state.HighestUsn
                };

                var ppItem = Session.GetPropertyPatternItem(attributeType.Name);

                if (ppItem is not null)
                {
                    InitFromPropertyPatternItem(state, ppItem);
                }

                // AllowedToModifyProps is only set in update mode, so in create mode NoPermissions
                // stays false.
                if (context.AllowedToModifyProps is not null)
                {
                    state.NoPermissions = !context.AllowedToModifyProps.Contains(attributeType.Name);
                }

                if (context.SyncPendingProperties is not null)
                {
                    state.SyncInProgress = context.SyncPendingProperties.Contains(attributeType.Name);
                }

                state.Dependencies = context.DependenciesBuilder.BuildForProperty(attributeType.Name);

                if (attributeType.Syntax.Type is SyntaxType.UnicodePwd)
                {
                    var extraData = CreateUnicodePwdExtraData(ppItem);

                    state.ExtraData = extraData;

                    if (!state.Required && extraData.Requirements is not null)
                    {
                        if (Array.Exists(extraData.Requirements,
                            r => r.Type == PasswordRequirementType.PasswordRequired))
                        {
                            state.Required = true;
                        }
                    }
                }
                else if (attributeType.Syntax.Type is SyntaxType.GroupType)
                {
                    state.ExtraData = CreateGroupTypeExtraData();
                }
                else if (attributeType.Syntax.Type is SyntaxType.UserAccountControl && !state.NoPermissions)
                {
                    state.ExtraData = CreateUserAccountControlExtraData(context);
                }

                return state;
            }

            public override void UpdateProperty(PropertyState state)
            {
                // no-op
            }

            /// <summary>
            /// When userAccountControl is requested, the helper's extra properties are added to the
            /// caller's set, loaded in one call, and returned too, so callers store them as session
            /// values as well.
            /// </summary>
            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> propertiesToLoad,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                if (propertiesToLoad.Contains("userAccountControl"))
                {
                    propertiesToLoad.UnionWith(UserAccountControlHelper.AdditionalProps);
                }

                if (propertiesToLoad.Count != 0)
                {
                    Session.Object.EnsurePropertyValuesLoaded(propertiesToLoad);
                }

                var map = new Dictionary<string, object?[]?>(propertiesToLoad.Count, StringComparer.OrdinalIgnoreCase);

                foreach (var prop in propertiesToLoad)
                {
                    var values = GetLoadedPropertyValues(prop);

                    map.Add(prop, values);
                }

                return map;
            }

            /// <summary>
            /// Applies client edits with removal allowed, then regenerates dependent values only
            /// for the indexes actually written and reports value and info updates for dependents.
            /// </summary>
            public override void ModifyValues(
                PropertyState propertyState,
                object?[] values,
                int[] usns,
                SetPropertyValuesResultBuilder? resultBuilder)
            {
                var modifiedIndexes = Session.ApplyModification(
                    propertyState,
                    values,
                    usns,
                    ApplyModificationOptions.AllowValuesRemove
                );

                if (modifiedIndexes.Count > 0)
                {
                    Session.UpdateDependentPropertyValues(propertyState, modifiedIndexes);

                    resultBuilder?.AddUpdatedProperty(propertyState,
                         PropertyDependencyActions.UpdateValue | PropertyDependencyActions.UpdatePropertyInfo);
                }
            }

            /// <summary>
            /// Applies a value the resolver generated for this property, stamping every value with
            /// the triggering USN and without removal, so generation never shrinks a list. In
            /// update mode, generated values are not marked dirty for properties the user can't
            /// modify or that are implicit.
            /// </summary>
            public override void UpdateDependentValues(
                PropertyState propertyState,
                IDictionary<string, object?[]?> generatedValues,
                int usn)
            {
                if (!generatedValues.TryGetValue(propertyState.AttributeType.Name, out var valuesArr))
                {
                    return;
                }

                var valuesUsns = new int[valuesArr!.Length];
                for (int i = 0; i < valuesUsns.Length; i++) valuesUsns[i] = usn;

                var options = ApplyModificationOptions.None;

                if (Session.mode == EditDirectoryValuesMode.UpdateObject)
                {
                    if (propertyState.NoPermissions || propertyState.Implicit)
                    {
                        options |= ApplyModificationOptions.ResetDirty;
                    }
                }

                Session.ApplyModification(propertyState, valuesArr, valuesUsns, options);
            }

            /// <summary>
            /// Copies the source into a property list aimed at this object's path and returns
            /// entries carrying an operation, keyed by name with the first entry winning. The RDN
            /// attribute is not in the list, so it is added from the source's distinguished name
            /// leaf with the non-readable suffix stripped.
            /// </summary>
            public override IDictionary<string, object?[]> GetValuesToCopy(IAdmObject copyFrom)
            {
                var srcPropList = (IADsPropertyList)copyFrom.Copy(Session.Object.Path.ToString());

                // Object.Copy method takes values from cache, which contains
                // no information about replication, so we need to load all information replication
                // attributes.
                if (AdmPropertyList.IsEntryInCache(srcPropList, "userAccountControl"))
                {
                    copyFrom.GetInfoEx(UserAccountControlHelper.AdditionalProps.ToArray(), 0);

                    CopyProperties((IADsPropertyList)copyFrom, srcPropList, UserAccountControlHelper.AdditionalProps);
                }

                var values = new Dictionary<string, object?[]>(StringComparer.OrdinalIgnoreCase);

                for (int i = 0; i < srcPropList.PropertyCount; i++)
                {
                    var propEntry = (IADsPropertyEntry)srcPropList.Item(i);

                    // Entries with control code 0 carry no operation and are skipped.
                    if (propEntry.ControlCode == 0)
                        continue;

                    if (!values.ContainsKey(propEntry.Name))
                    {
                        var propValues = GetPropertyValuesToCopy(propEntry, srcPropList);

                        if (propValues is not null)
                        {
                            values.Add(propEntry.Name, propValues);
                        }
                    }
                }

                // Add rdn attribute, which is not present in property list.
                var rdnAttributeName = Session.Object.ObjectClass.RdnAttribute.ItemName;

                if (!values.ContainsKey(rdnAttributeName))
                {
                    string rdnValue = Transform.RemoveNonReadableSuffixFromRdnValue(copyFrom.ObjectInfo.DN!.Leaf!.Value);

                    values.Add(rdnAttributeName, new object[] { rdnValue });
                }

                return values;
            }

            public override void ValidateValues(PropertyState property, PropertyValuesState values)
            {
                // Writes format errors straight into the state's own error array.
                property.ValidateAll(values, values.Errors!);
            }

            /// <summary>
            /// Supported only when the chain holds M365AccountPropertiesHandler, which handles this
            /// call without forwarding it.
            /// </summary>
            public override void InitM365AccountProperties(int usn, SetPropertyValuesResultBuilder resultBuilder)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Returns flags the client may not toggle when related properties are not modifiable:
            /// for Azure AD only pwdLastSet matters, elsewhere both adm-CanNotChangePassword and
            /// pwdLastSet must be allowed. Null means no restriction, including in create mode.
            /// </summary>
            private UserAccountControlExtraDataDto? CreateUserAccountControlExtraData(
                InitPropertiesContext context)
            {
                if (context.AllowedToModifyProps is null)
                {
                    return null;
                }

                if (Session.Object.DirectoryType == DirectoryType.AzureAD)
                {
                    if (!context.AllowedToModifyProps.Contains("pwdLastSet"))
                    {
                        return new UserAccountControlExtraDataDto
                        {
                            NoPermissionFlags = unchecked((int)0x80010000)
                        };
                    }
                }
                else if (!(context.AllowedToModifyProps.Contains("adm-CanNotChangePassword")
                           && context.AllowedToModifyProps.Contains("pwdLastSet")))
                {
                    return new UserAccountControlExtraDataDto
                    {
                        NoPermissionFlags = unchecked((int)0x80010040)
                    };
                }

                return null;
            }

            /// <summary>
            /// Binds to RootDSE on the backend server to read password policy: for a new object the
            /// policy at its future path, otherwise the object's own. In create mode a
            /// pattern-required password gets a PasswordRequired entry plus a minimum length of 1
            /// when the policy has none.
            /// </summary>
            private UnicodePwdExtraDataDto CreateUnicodePwdExtraData(PropertyPatternItem? ppItem)
            {
                var binder = (IAdmPasswordOps)AdmObjectBinder.BindToObject(
                    new AdsPath(BackendInfo.Instance.Server, "RootDSE"),
                    Session.Object.ClientContext,
                    false, null);

                PasswordRequirementDto[] requirements;

                if (Session.mode == EditDirectoryValuesMode.CreateObject)
                {
                    var policyInfo = binder.GetPasswordPolicyInfoForNewUser(Session.Object.Path.ToString(), null);
                    requirements = PasswordRequirementsFactory.CreateForResetPassword(policyInfo, null);

                    if (ppItem?.IsPropertyRequired == true)
                    {
                        if (!Array.Exists(requirements, r => r.Type == PasswordRequirementType.PasswordRequired))
                        {
                            var list = new List<PasswordRequirementDto>(requirements.Length + 2);

                            list.AddRange(requirements);
                            list.Add(new PlainPasswordRequirementDto(PasswordRequirementType.PasswordRequired));

                            if (!Array.Exists(requirements, r => r.Type == PasswordRequirementType.PasswordRequired))
                            {
                                list.Add(new PasswordLengthRequirementDto { MinLength = 1 });
                            }

                            requirements = list.ToArray();
                        }
                    }
                }
                else // EditDirectoryValuesMode.UpdateObject:
                {
                    var policyInfo = binder.GetPasswordPolicyInfoForUser(
                        Session.Object.GetAdmObject());

                    requirements = PasswordRequirementsFactory.CreateForResetPassword(
                        policyInfo, Session.Object.GetAdmObject());
                }

                return new UnicodePwdExtraDataDto
                {
                    Requirements = requirements
                };
            }

            /// <summary>
            /// Only for existing groups: a domain-local group may not become global and a global
            /// one may not become local; other scopes leave CantConvertTo unset.
            /// </summary>
            private GroupTypeExtraDataDto? CreateGroupTypeExtraData()
            {
                if (Session.mode != EditDirectoryValuesMode.UpdateObject)
                {
                    return null;
                }

                var extraData = new GroupTypeExtraDataDto();
                int groupTypeValue = Session.Object.GetPropertyValue("groupType", 0);

                extraData.Builtin = GetIsBuiltInGroup();

                ADS_GROUP_TYPE_ENUM groupTypeEnum = (ADS_GROUP_TYPE_ENUM)groupTypeValue;

                if ((groupTypeEnum & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
                {
                    extraData.CantConvertTo = DirectoryGroupScope.Global;
                }
                else if ((groupTypeEnum & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
                {
                    extraData.CantConvertTo = DirectoryGroupScope.Local;
                }

                return extraData;
            }

            /// <summary>
            /// Compares primaryGroupToken against a fixed list; 0, used when the value is missing,
            /// is not in it.
            /// </summary>
            private bool GetIsBuiltInGroup()
            {
                int primaryGroupToken = Session.Object.GetPropertyValue("primaryGroupToken", 0);

                return 512 == primaryGroupToken
                    || 513 == primaryGroupToken
                    || 514 == primaryGroupToken
                    || 515 == primaryGroupToken
                    || 516 == primaryGroupToken
                    || 517 == primaryGroupToken
                    || 518 == primaryGroupToken
                    || 519 == primaryGroupToken
                    || 520 == primaryGroupToken
                    || 544 == primaryGroupToken
                    || 545 == primaryGroupToken
                    || 546 == primaryGroupToken
                    || 547 == primaryGroupToken
                    || 548 == primaryGroupToken
                    || 549 == primaryGroupToken
                    || 550 == primaryGroupToken
                    || 551 == primaryGroupToken
                    || 552 == primaryGroupToken
                    || 553 == primaryGroupToken
                    || 554 == primaryGroupToken
                    || 555 == primaryGroupToken
                    || 556 == primaryGroupToken
                    || 557 == primaryGroupToken
                    || 558 == primaryGroupToken
                    || 559 == primaryGroupToken
                    || 560 == primaryGroupToken
                    || 561 == primaryGroupToken
                    || 562 == primaryGroupToken;
            }

            /// <summary>
            /// User account control is assembled by a helper from the loaded property list and is
            /// empty for a new object. Other properties with no values give an empty array, so the
            /// result is never null.
            /// </summary>
            private object?[]? GetLoadedPropertyValues(string property)
            {
                var schema = ServiceDirectorySchemaProvider.Schema.GetAttributeSyntax(property);

                if (schema.Type is SyntaxType.UserAccountControl)
                {
                    if (Session.mode is EditDirectoryValuesMode.CreateObject)
                        return Array.Empty<object>();

                    return new object[]
                    {
                        (int)UserAccountControlHelper.LoadValue(Session.Object.GetPropertyList())
                    };
                }

                return Session.Object.GetPropertyValues(property) ?? Array.Empty<object>();
            }

            /// <summary>
            /// Update entries give their raw values, clear entries become a single null so the copy
            /// clears the property, and other operations are skipped.
            /// </summary>
            private object?[]? GetPropertyValuesToCopy(IADsPropertyEntry propEntry, IADsPropertyList propList)
            {
                var schema = ServiceDirectorySchemaProvider.Schema.GetAttributeSyntax(propEntry.Name);

                if (schema.Type is SyntaxType.UserAccountControl)
                {
                    return new object[] { (int)UserAccountControlHelper.LoadValue(propList) };
                }

                if (propEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    return AdsPropertyEntry.ExtractRawValues<object?>(propEntry, false);
                }

                if (propEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    return new object?[1];
                }

                return null;
            }

            /// <summary>
            /// Moves the helper's extra entries from the reloaded source into the copied list;
            /// names the source lacks are skipped.
            /// </summary>
            private void CopyProperties(IADsPropertyList source, IADsPropertyList destination, IReadOnlyList<string> props)
            {
                foreach (var prop in props)
                {
                    try
                    {
                        var propEntry = (IADsPropertyEntry)source.Item(prop);

                        destination.PutPropertyItem(propEntry);
                    }
                    catch (COMException e) when (e.ErrorCode == adsErrorPropertyNotFound)
                    {
                        // ignore properties that don't exist
                    }
                }
            }
        }

        /// <summary>
        /// Adds username suffix handling for email-syntax properties and suffix rules for generated
        /// userPrincipalName values.
        /// </summary>
        private class UsernameHandler : PropertyHandler
        {
            public UsernameHandler(EditDirectoryValuesSession session, PropertyHandler next)
                : base(session, next)
            {
            }

            public override void InitValueGeneration(
                string property,
                object? valueForGeneration,
                Dictionary<string, object?[]> valueMap,
                ResolveValueReferenceContext context)
            {
                // The base call registers the template first; the modifier then adjusts the
                // generated value's suffix.
                base.InitValueGeneration(property, valueForGeneration, valueMap, context);

                if (StringComparer.OrdinalIgnoreCase.Equals(property, "userPrincipalName"))
                {
                    context.RegisterValueModifier(
                        "userPrincipalName",
                        new UsernameGeneratedValueModifier((DirectoryTypes)Session.Object.DirectoryType, property, this));
                }
            }

            public override PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context)
            {
                var state = Next!.InitProperty(attributeType, context);

                // Email-syntax properties get the list of allowed username suffixes from the
                // pattern's domain options.
                if (attributeType.Syntax.Type is SyntaxType.Email)
                {
                    var ppItem = Session.GetPropertyPatternItem(attributeType.Name);

                    state.ExtraData = CreateUsernameExtraData(ppItem?.UsernameDomainOptions);
                }

                return state;
            }

            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                return Next!.LoadValues(properties, failures);
            }

            /// <summary>
            /// Chooses default and allowed suffixes from the domain and the selection mode; no
            /// options or an unknown mode allow only the default suffix. In update mode the
            /// object's current suffix is added if missing so the existing value stays selectable,
            /// and the list is sorted. Null when the object has no domain.
            /// </summary>
            private EmailFormatExtraDataDto? CreateUsernameExtraData(string[]? usernameDomainOptions)
            {
                var domain = Session.Object.GetDomain();

                if (domain is null)
                    return null;

                var options = UsernameDomainSelectionOptionsConverter.FromDirectoryValue(
                    domain.Name,
                    usernameDomainOptions ?? Array.Empty<string>());

                var extraData = new EmailFormatExtraDataDto()
                {
                    FormatType = EmailFormatIdType.Username
                };

                if (options is null)
                {
                    extraData.DefaultSuffix = domain.DefaultUpnSuffix;
                    extraData.Suffixes = new string[] { domain.DefaultUpnSuffix };
                }
                else
                {
                    switch (options.Mode)
                    {
                        case UsernameDomainSelectionMode.AlwaysUseDefault:
                            extraData.DefaultSuffix = domain.DefaultUpnSuffix;
                            extraData.Suffixes = new string[] { domain.DefaultUpnSuffix };

                            break;
                        case UsernameDomainSelectionMode.AlwaysUseSpecific:
                            extraData.DefaultSuffix = options.DefaultDomain!;
                            extraData.Suffixes = new string[] { options.DefaultDomain! };
                            break;

                        case UsernameDomainSelectionMode.ShowAll:
                            extraData.DefaultSuffix = options.DefaultDomain ?? domain.DefaultUpnSuffix;
                            extraData.Suffixes = (string[])domain.UpnSuffixes.Clone();
                            break;

                        case UsernameDomainSelectionMode.ShowSpecific:
                            extraData.DefaultSuffix = options.DefaultDomain ?? domain.DefaultUpnSuffix;
                            extraData.Suffixes = (string[]?)options.SpecificDomains?.Clone() ?? Array.Empty<string>();
                            break;

                        case UsernameDomainSelectionMode.HideSpecific:
                            {
                                extraData.DefaultSuffix = options.DefaultDomain ?? domain.DefaultUpnSuffix;

                                // HideSpecific with no listed domains shows all suffixes;
                                // otherwise it removes the listed ones, compared
                                // case-insensitively.
                                if (options.SpecificDomains.IsNullOrEmpty())
                                {
                                    extraData.Suffixes = (string[])domain.UpnSuffixes.Clone();
                                }
                                else
                                {
                                    extraData.Suffixes = domain.UpnSuffixes
                                        .Where(
                                            suffix => !Array.Exists(
                                                options.SpecificDomains,
                                                notAllowedSuffix => StringComparer.OrdinalIgnoreCase
                                                    .Equals(suffix, notAllowedSuffix)))
                                        .ToArray();
                                }

                                break;
                            }

                        default:
                            extraData.DefaultSuffix = domain.DefaultUpnSuffix;
                            extraData.Suffixes = new string[] { domain.DefaultUpnSuffix };
                            break;
                    }
                }

                if (Session.mode == EditDirectoryValuesMode.UpdateObject)
                {
                    var currentUpnSuffix = GetCurrentUpnSuffix();

                    if (!string.IsNullOrEmpty(currentUpnSuffix)
                        && !extraData.Suffixes.Contains(currentUpnSuffix, StringComparer.OrdinalIgnoreCase))
                    {
                        var suffixes = new string[extraData.Suffixes.Length + 1];

                        extraData.Suffixes.CopyTo(suffixes, 0);
                        suffixes[suffixes.Length - 1] = currentUpnSuffix;

                        extraData.Suffixes = suffixes;
                    }
                }

                Array.Sort(extraData.Suffixes);

                return extraData;
            }

            /// <summary>
            /// Text after the last '@': 'a@b@c' gives 'c', and a value without '@' gives null.
            /// </summary>
            private string? GetCurrentUpnSuffix()
            {
                string upn = Session.Object.GetPropertyValue<string>("userPrincipalName", null);

                if (upn is null)
                {
                    return null;
                }

                int atIndex = upn.LastIndexOf('@');

                if (atIndex < 0)
                {
                    return null;
                }

                return upn.Substring(atIndex + 1);
            }

            /// <summary>
            /// Supplies suffix rules to the base modifier: the default suffix is the current
            /// value's suffix when allowed, else the single suffix when exactly one is offered and
            /// it is the default.
            /// </summary>
            private class UsernameGeneratedValueModifier : UpnGeneratedValueModifierBase
            {
                private readonly string property;
                private readonly UsernameHandler handler;

                public UsernameGeneratedValueModifier(
                    DirectoryTypes directoryTypes,
                    string property,
                    UsernameHandler handler)
                    : base(directoryTypes)
                {
                    this.property = property;
                    this.handler = handler;
                }

                protected override string? GetDefaultSuffix()
                {
                    // Passes skipDefaultSuffix true so checking the current suffix doesn't call
                    // GetDefaultSuffix again and recurse.
                    if (handler.GetPropertyValue(property) is string currentValue
                        && !string.IsNullOrEmpty(currentValue))
                    {
                        var parsedUsername = new ParsedUsername(currentValue);

                        if (!string.IsNullOrEmpty(parsedUsername.Suffix)
                              && IsSuffixAllowed(parsedUsername.Suffix, true))
                        {
                            return parsedUsername.Suffix;
                        }
                    }

                    var ppItem = handler.Session.GetPropertyPatternItem(property);
                    var extraData = handler.CreateUsernameExtraData(ppItem?.UsernameDomainOptions);

                    if (extraData.Suffixes?.Length == 1
                        && StringComparer.OrdinalIgnoreCase.Equals(extraData.Suffixes[0], extraData.DefaultSuffix))
                    {
                        return extraData.DefaultSuffix;
                    }

                    return null;
                }

                protected override bool IsSuffixAllowed(string suffix)
                {
                    ArgumentException.ThrowIfNullOrEmpty(suffix);

                    return IsSuffixAllowed(suffix, false);
                }

                /// <summary>
                /// A null suffix list allows any suffix.
                /// </summary>
                private bool IsSuffixAllowed(string suffix, bool skipDefaultSuffix)
                {
                    if (!skipDefaultSuffix && StringComparer.OrdinalIgnoreCase.Equals(suffix, GetDefaultSuffix()))
                    {
                        return true;
                    }

                    var ppItem = handler.Session.GetPropertyPatternItem(property);
                    var extraData = handler.CreateUsernameExtraData(ppItem?.UsernameDomainOptions);

                    if (extraData.Suffixes is null)
                    {
                        return true;
                    }

                    return extraData.Suffixes.Contains(suffix, StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Handles account properties kept outside directory attributes (object id, location,
        /// licenses, sign-in block, last sync time): it loads them from the object's account
        /// properties, copies them from a source user, and keeps location required while location
        /// or licenses are set.
        /// </summary>
        private class M365AccountPropertiesHandler : PropertyHandler
        {
            [Flags]
            private enum M365Properties
            {
                None = 0,
                ObjectId = 1 << 0,
                Location = 1 << 1,
                Licenses = 1 << 2,
                SignInBlock = 1 << 3,
                LastSyncTime = 1 << 4
            }

            /// <summary>
            /// Fetched once per session on first use; Lazy's default mode caches a failure, so
            /// every later access rethrows it.
            /// </summary>
            private readonly Lazy<IAdmM365AccountProperties?> accountProperties;

            /// <summary>
            /// Set by GetValuesToCopy and read later by InitM365AccountProperties.
            /// </summary>
            private IAdmM365AccountProperties? copiedProps;

            public M365AccountPropertiesHandler(EditDirectoryValuesSession session, PropertyHandler next)
                : base(session, next)
            {
                accountProperties = new Lazy<IAdmM365AccountProperties?>(
                    () => Session.Object.GetM365AccountProperties());
            }

            public override void AddCustomPropertyDependencies(string property, PropertyDependencyBuilder builder)
            {
                base.AddCustomPropertyDependencies(property, builder);

                // A licenses change rebuilds location info, because location's required flag
                // follows the licenses value.
                if (StringComparer.OrdinalIgnoreCase.Equals(property, "adm-O365AccountLicenses"))
                {
                    builder.AddDependency(
                        "adm-O365AccountLicenses",
                        "adm-O365AccountLocation",
                        PropertyDependencyActions.UpdatePropertyInfo);
                }
            }

            public override PropertyState InitProperty(AttributeType attributeType, InitPropertiesContext context)
            {
                // Location gets the country property's value range constraint when it has none of
                // its own, then its required flag from current data. Licenses stop being required
                // once the account has an object id.
                var state = Next!.InitProperty(attributeType, context);

                if (StringComparer.OrdinalIgnoreCase.Equals(attributeType.Name, "adm-O365AccountLocation"))
                {
                    state.Constraints ??= Array.Empty<IAdmPropertyPatternConstraint>();

                    if (Array.FindIndex(
                        state.Constraints,
                        c => c is IAdmValueRangeConstraint) < 0)
                    {
                        var rangeCtrt = Session.GetPropertyPatternItem("c")?
                            .Constraints.Find(c => c is IAdmValueRangeConstraint);

                        if (rangeCtrt is not null)
                        {
                            var constraints = new IAdmPropertyPatternConstraint[state.Constraints.Length + 1];
                            state.Constraints.CopyTo(constraints, 0);
                            constraints[constraints.Length - 1] = rangeCtrt;

                            state.Constraints = constraints;
                        }
                    }

                    SetLocationRequired(state);
                }
                else if (attributeType.Syntax.Type is SyntaxType.M365Licenses)
                {
                    if (state.Required
                        && GetPropertyValue("adm-O365ObjectId") != null) // after creating object
                    {
                        state.Required = false;
                    }

                    state.ExtraData = CreateM365LicensesExtraData();
                }

                return state;
            }

            public override void UpdateProperty(PropertyState state)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(state.AttributeType.Name, "adm-O365AccountLocation"))
                {
                    SetLocationRequired(state);

                    return;
                }

                base.UpdateProperty(state);
            }

            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                var propsToAdd = M365Properties.None;

                // Account names are removed before the set goes down the chain, so no other
                // handler loads them as attributes.
                if (properties.Remove("adm-O365ObjectId"))
                {
                    propsToAdd |= M365Properties.ObjectId;
                }

                if (properties.Remove("adm-O365AccountLocation"))
                {
                    propsToAdd |= M365Properties.Location;
                }

                if (properties.Remove("adm-O365AccountLicenses"))
                {
                    propsToAdd |= M365Properties.Licenses;
                }

                if (properties.Remove("adm-O365AccountBlocked"))
                {
                    propsToAdd |= M365Properties.SignInBlock;
                }

                if (properties.Remove("adm-O365AccountLastDirSyncTime"))
                {
                    propsToAdd |= M365Properties.LastSyncTime;
                }

                var map = Next!.LoadValues(properties, failures);

                if (propsToAdd == M365Properties.None)
                {
                    return map;
                }

                IAdmM365AccountProperties? props;

                // A fetch failure is recorded against the removed names and they get no values;
                // callers then store empty values for them.
                try
                {
                    props = GetM365AccountProperties(false);
                }
                catch (Exception ex)
                {
                    if (failures != null)
                    {
                        failures.Add(
                            new GetPropertyValuesFailureDto()
                            {
                                Error = ex.Message,
                                Properties = ToPropertyNames(propsToAdd)
                            });
                    }

                    props = null;
                }

                if (props is null)
                {
                    return map;
                }

                AddPropertyValues(props, map, propsToAdd);

                return map;
            }

            /// <summary>
            /// Only sources supporting copy operations contribute account properties. Location and
            /// sign-in block are copied as plain values only when no account property is visible in
            /// the session; otherwise they wait for InitM365AccountProperties.
            /// </summary>
            public override IDictionary<string, object?[]> GetValuesToCopy(IAdmObject copyFrom)
            {
                var values = base.GetValuesToCopy(copyFrom);

                if (copyFrom is not IAdmCopyUserOps admCopyUserOps)
                {
                    return values;
                }

                copiedProps = admCopyUserOps.GetM365PropertiesToCopy(Session.Object.GetAdmObject());

                if (copiedProps is null)
                {
                    return values;
                }

                if (!HasSessionAnyM365Property())
                {
                    // Stay backward compatible with clients
                    // which do not support these properties at all.
                    if (!string.IsNullOrEmpty(copiedProps.Location)
                        || copiedProps.SignInBlocked)
                    {
                        AddPropertyValues(copiedProps, values, M365Properties.Location | M365Properties.SignInBlock);
                    }
                }

                return values;
            }

            /// <summary>
            /// Sets location, licenses and sign-in block through ModifyValues at the given USN,
            /// preferring copied values; a missing location falls back to defaults. Sign-in block
            /// is always written, false when nothing was copied, and the caller initializes all
            /// three properties first.
            /// </summary>
            public override void InitM365AccountProperties(int usn, SetPropertyValuesResultBuilder resultBuilder)
            {
                string? location = null;
                M365LicensesValueDto? licenses = null;
                bool signInBlocked = false;

                if (copiedProps is not null)
                {
                    location = copiedProps.Location;
                    licenses = M365LicensesValueDto.Create(copiedProps.Licenses);
                    signInBlocked = copiedProps.SignInBlocked;
                }

                if (string.IsNullOrEmpty(location))
                {
                    location = GetDefaultValueForLocation();
                }

                if (location is not null)
                {
                    var locationState = Session.GetPropertyState("adm-O365AccountLocation")!;

                    ModifyValues(locationState, new object[] { location }, new int[] { usn }, resultBuilder);
                }

                if (licenses is not null)
                {
                    var licensesState = Session.GetPropertyState("adm-O365AccountLicenses")!;

                    ModifyValues(licensesState, new object[] { licenses }, new int[] { usn }, resultBuilder);
                }

                var signInBlockedState = Session.GetPropertyState("adm-O365AccountBlocked")!;

                ModifyValues(signInBlockedState, new object[] { signInBlocked }, new int[] { usn }, resultBuilder);
            }

            /// <summary>
            /// Order: location pattern default, then the current country value, then the country
            /// pattern default; defaults count only when generated during creating, and a
            /// non-string default yields null.
            /// </summary>
            private string? GetDefaultValueForLocation()
            {
                var ppItem = Session.GetPropertyPatternItem("adm-O365AccountLocation");

                if (ppItem is not null
                    && ppItem.GenerateDefaultValueDuringCreating
                    && ppItem.DefaultValue is not null)
                {
                    return ppItem.DefaultValue as string;
                }

                var country = GetPropertyValue("c") as string;

                if (!string.IsNullOrEmpty(country))
                {
                    return country;
                }

                ppItem = Session.GetPropertyPatternItem("c");

                if (ppItem is not null
                    && ppItem.GenerateDefaultValueDuringCreating
                    && ppItem.DefaultValue is not null)
                {
                    return ppItem.DefaultValue as string;
                }

                return null;
            }

            private static void AddPropertyValues(
                IAdmM365AccountProperties props,
                IDictionary<string, object?[]?> map,
                M365Properties propsToAdd)
            {
                if ((propsToAdd & M365Properties.ObjectId) != 0)
                {
                    // The object id string is parsed as a GUID and stored as its 16-byte form.
                    map["adm-O365ObjectId"] = new object[] { new Guid(props.ObjectId).ToByteArray() };
                }

                if ((propsToAdd & M365Properties.Location) != 0)
                {
                    map["adm-O365AccountLocation"] = new object?[] { props.Location };
                }

                if ((propsToAdd & M365Properties.Licenses) != 0)
                {
                    map["adm-O365AccountLicenses"] = new object[] { M365LicensesValueDto.Create(props.Licenses) };
                }

                if ((propsToAdd & M365Properties.SignInBlock) != 0)
                {
                    map["adm-O365AccountBlocked"] = new object[] { props.SignInBlocked };
                }

                if ((propsToAdd & M365Properties.LastSyncTime) != 0)
                {
                    map["adm-O365AccountLastDirSyncTime"] = new object[] { props.LastDirSyncTimeUtc };
                }
            }

            private PropertyExtraDataDto? CreateM365LicensesExtraData()
            {
                var tenant = Session.Object.GetAssociatedM365Tenant();

                if (tenant is null)
                {
                    return null;
                }

                var builder = new M365LicensesInfoDtoBuilder();

                foreach (var sku in tenant.Skus)
                {
                    if (sku.Enabled)
                    {
                        builder.Add(sku.ToAdmSkuInfo(), sku.Services);
                    }
                }

                return new M365LicensesExtraDataDto()
                {
                    LicensesInfo = builder.Build()
                };
            }

            /// <summary>
            /// Required while the account has a location or the licenses value is non-empty; Usn
            /// moves only when the flag flips. A failure fetching account properties counts as no
            /// location.
            /// </summary>
            private void SetLocationRequired(PropertyState state)
            {
                var props = GetM365AccountProperties(true);

                bool hasLocation = !string.IsNullOrEmpty(props?.Location);
                bool hasLicenses = !IsLicensesValueEmpty();

                if (hasLocation || hasLicenses)
                {
                    if (!state.Required)
                    {
                        state.Required = true;
                        state.Usn = Session.state.HighestUsn;
                    }
                }
                else
                {
                    if (state.Required)
                    {
                        state.Required = false;
                        state.Usn = Session.state.HighestUsn;
                    }
                }
            }

            /// <summary>
            /// Any error reading licenses, a null value or a value not converting to a licenses DTO
            /// counts as empty.
            /// </summary>
            private bool IsLicensesValueEmpty()
            {
                object? value;

                try
                {
                    value = GetPropertyValue("adm-O365AccountLicenses");
                }
                catch (Exception)
                {
                    value = null;
                }

                if (value is null)
                {
                    return true;
                }

                var dto = DefaultValueConverter.GetFor(SyntaxType.M365Licenses)
                                                    .ToDto(value);

                var m365LicensesDto = dto.Value as M365LicensesValueDto;

                if (m365LicensesDto is null)
                {
                    return true;
                }

                return m365LicensesDto.Licenses.IsNullOrEmpty();
            }

            /// <summary>
            /// Checks only visible properties, ignoring implicit ones.
            /// </summary>
            private bool HasSessionAnyM365Property()
            {
                foreach (var prop in m365Properties)
                {
                    if (Session.HasProperty(prop, true))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// With suppressException a failed fetch reads as null; otherwise the cached exception
            /// propagates.
            /// </summary>
            private IAdmM365AccountProperties? GetM365AccountProperties(bool suppressException)
            {
                try
                {
                    return accountProperties.Value;
                }
                catch (Exception)
                {
                    if (suppressException)
                    {
                        return null;
                    }

                    throw;
                }
            }

            private static string[] ToPropertyNames(M365Properties props)
            {
                var list = new List<string>();

                if ((props & M365Properties.ObjectId) != 0)
                {
                    list.Add("adm-O365ObjectId");
                }

                if ((props & M365Properties.Location) != 0)
                {
                    list.Add("adm-O365AccountLocation");
                }

                if ((props & M365Properties.Licenses) != 0)
                {
                    list.Add("adm-O365AccountLicenses");
                }

                if ((props & M365Properties.SignInBlock) != 0)
                {
                    list.Add("adm-O365AccountBlocked");
                }

                if ((props & M365Properties.LastSyncTime) != 0)
                {
                    list.Add("adm-O365AccountLastDirSyncTime");
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// For on-premises groups: the native-tools membership flag is force-disabled and unchecked
        /// while managedBy is empty, and is regenerated and marked dirty when managedBy changes.
        /// </summary>
        private class PrimaryManagedByHandler : PropertyHandler
        {
            public PrimaryManagedByHandler(EditDirectoryValuesSession session, PropertyHandler next)
                : base(session, next)
            {
            }

            public override void AddCustomPropertyDependencies(string property, PropertyDependencyBuilder builder)
            {
                base.AddCustomPropertyDependencies(property, builder);

                if (StringComparer.OrdinalIgnoreCase.Equals(property, "managedBy"))
                {
                    builder.AddDependency("managedBy", "adm-ManagerCanUpdateMembershipViaNativeTools",
                        PropertyDependencyActions.UpdateValue | PropertyDependencyActions.UpdatePropertyInfo);
                }
            }

            public override PropertyState InitProperty(AttributeType attributeType, InitPropertiesContext context)
            {
                var state = Next!.InitProperty(attributeType, context);

                if (StringComparer.OrdinalIgnoreCase.Equals(
                    attributeType.Name,
                    "adm-ManagerCanUpdateMembershipViaNativeTools"))
                {
                    SetManagerCanUpdateMembershipViaNativeToolsExtraData(state);
                }

                return state;
            }

            public override void UpdateProperty(PropertyState state)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    state.AttributeType.Name,
                    "adm-ManagerCanUpdateMembershipViaNativeTools"))
                {
                    SetManagerCanUpdateMembershipViaNativeToolsExtraData(state);

                    return;
                }

                base.UpdateProperty(state);
            }

            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                return Next!.LoadValues(properties, failures);
            }

            public override void UpdateDependentValues(
                PropertyState propertyState,
                IDictionary<string, object?[]?> generatedValues,
                int usn)
            {
                base.UpdateDependentValues(propertyState, generatedValues, usn);

                // After the base applies any generated value, the flag is marked dirty whenever it
                // is initialized and has values, even if generation produced nothing for it.
                if (StringComparer.OrdinalIgnoreCase.Equals(
                        propertyState.AttributeType.Name,
                        "adm-ManagerCanUpdateMembershipViaNativeTools")
                    && Session.state.Properties.ContainsKey("adm-ManagerCanUpdateMembershipViaNativeTools")
                    && Session.state.Values.TryGetValue(
                        "adm-ManagerCanUpdateMembershipViaNativeTools",
                        out var stateValues))
                {
                    stateValues.Dirty = true;
                }
            }

            /// <summary>
            /// Usn moves only when the extra data actually switches between forced and none.
            /// </summary>
            private void SetManagerCanUpdateMembershipViaNativeToolsExtraData(PropertyState state)
            {
                if (IsManagedByEmpty())
                {
                    if (state.ExtraData is BooleanExtraDataDto booleanExtraData
                        && booleanExtraData.ForceDisabledUnchecked)
                    {
                        return;
                    }

                    state.ExtraData = new BooleanExtraDataDto
                    {
                        ForceDisabledUnchecked = true
                    };

                    state.Usn = Session.state.HighestUsn;

                    return;
                }

                if (state.ExtraData is null)
                {
                    return;
                }

                state.ExtraData = null;

                state.Usn = Session.state.HighestUsn;
            }

            private bool IsManagedByEmpty()
            {
                return IsPropertyEmpty("managedBy");
            }
        }

        /// <summary>
        /// Azure AD group rules: group type drives mail format, role assignability and manager
        /// requirements. Switching to security removes mail and remembers it, switching back
        /// restores it, and switching to Microsoft 365 replaces a disallowed suffix and remembers
        /// the old one for a later switch.
        /// </summary>
        private class AzureADGroupPropertiesHandler : AzureADMailPropertyHandler
        {
            /// <summary>
            /// Suffix replaced when the group became Microsoft 365, restored on a later switch to
            /// another mail-capable type.
            /// </summary>
            private string? lastReplacedSuffix;
            /// <summary>
            /// Mail removed when the group became a security group, restored when it leaves that
            /// type.
            /// </summary>
            private string? lastRemovedMailValue;

            public AzureADGroupPropertiesHandler(
                EditDirectoryValuesSession session,
                PropertyHandler next)
                : base(session, next)
            {
            }

            public override void AddCustomPropertyDependencies(string property, PropertyDependencyBuilder builder)
            {
                base.AddCustomPropertyDependencies(property, builder);

                if (StringComparer.OrdinalIgnoreCase.Equals(property, "adm-AzureGroupType"))
                {
                    builder.AddDependency(
                        "adm-AzureGroupType",
                        "mail",
                        PropertyDependencyActions.UpdateValue | PropertyDependencyActions.UpdatePropertyInfo);

                    builder.AddDependency(
                        "adm-AzureGroupType",
                        "isAssignableToRole",
                        PropertyDependencyActions.UpdatePropertyInfo);

                    builder.AddDependency(
                        "adm-AzureGroupType",
                        "adm-ManagedByList",
                        PropertyDependencyActions.UpdatePropertyInfo);
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(property, "visibility"))
                {
                    builder.AddDependency(
                        "visibility",
                        "isAssignableToRole",
                        PropertyDependencyActions.UpdatePropertyInfo);
                }
            }

            public override PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context)
            {
                var state = base.InitProperty(attributeType, context);

                if (StringComparer.OrdinalIgnoreCase.Equals(
                    attributeType.Name,
                    "visibility"))
                {
                    state.PredefinedValues = GetPredefinedValuesForVisibility(Session.Object, state.Constraints);
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(
                    attributeType.Name,
                    "isAssignableToRole"))
                {
                    SetIsAssignableToRoleExtraData(state);
                }

                return state;
            }

            public override void UpdateProperty(PropertyState state)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    state.AttributeType.Name,
                    "isAssignableToRole"))
                {
                    SetIsAssignableToRoleExtraData(state);

                    return;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(
                    state.AttributeType.Name,
                    "adm-ManagedByList"))
                {
                    SetManagedByExtraData(state);

                    return;
                }

                base.UpdateProperty(state);
            }

            /// <summary>
            /// Adds visibility for Microsoft 365 sources when the base copy lacks it and the value
            /// is known.
            /// </summary>
            public override IDictionary<string, object?[]> GetValuesToCopy(IAdmObject copyFrom)
            {
                var values = base.GetValuesToCopy(copyFrom);

                if (values.ContainsKey("visibility"))
                {
                    return values;
                }

                var groupType = (AzureADGroupType)AdsiHelper.GetAttributeValue<int>(copyFrom, "adm-AzureGroupType", 0, false);

                if (groupType == AzureADGroupType.Microsoft365)
                {
                    var visibility = (GroupVisibility)AdsiHelper.GetAttributeValue<int>(copyFrom, "visibility", 0, false);

                    if (visibility != GroupVisibility.Unknown)
                    {
                        values.Add("visibility", new object[] { (int)visibility });
                    }
                }

                return values;
            }

            public override void ModifyValues(
                PropertyState propertyState,
                object?[] values,
                int[] usns,
                SetPropertyValuesResultBuilder? resultBuilder)
            {
                // Single-value group type changes read the type before and after the edit, so mail
                // can follow the change.
                if (propertyState.AttributeType.Name.Equals(
                    "adm-AzureGroupType",
                    StringComparison.OrdinalIgnoreCase) && values.Length == 1)
                {
                    var previousGroupType = GetGroupType();

                    base.ModifyValues(propertyState, values, usns, resultBuilder);

                    var newGroupType = GetGroupType();

                    EnsureMailValueValid(previousGroupType, newGroupType, usns[0], resultBuilder);
                }
                else
                {
                    base.ModifyValues(propertyState, values, usns, resultBuilder);
                }
            }

            public override void UpdateDependentValues(
                PropertyState propertyState,
                IDictionary<string, object?[]?> generatedValues,
                int usn)
            {
                // While the group is a security group, a generated mail is not applied but stored
                // as the remembered value, so it shows up when the type changes to one with mail.
                if (propertyState.Is("mail") &&
                    GetGroupType() == AzureADGroupType.Security
                    && generatedValues.TryGetValue("mail", out var generatedMail))
                {
                    UpdateLastRemovedMailValueWithGenerated(generatedMail);
                }
                else
                {
                    base.UpdateDependentValues(propertyState, generatedValues, usn);
                }
            }

            protected override EmailFormatExtraDataDto? GetEmailExtraData()
            {
                var groupType = GetGroupType();

                return GetEmailExtraDataFor(groupType);
            }

            /// <summary>
            /// Hidden membership is offered only when the group already has it. A range constraint
            /// that allows values returns null so the constraint's own list is used; one that
            /// denies values filters them out.
            /// </summary>
            private object?[]? GetPredefinedValuesForVisibility(
                AdmObjectHolder obj,
                IAdmPropertyPatternConstraint[]? constraints)
            {
                if (constraints is null)
                {
                    constraints = Array.Empty<IAdmPropertyPatternConstraint>();
                }

                var value = obj.GetPropertyValue<int>("visibility", 0);
                object[] predefinedValues;

                if ((GroupVisibility)value == GroupVisibility.HiddenMembership)
                {
                    // Hidden membership
                    predefinedValues =
                    [
                        (int)GroupVisibility.Public,
                        (int)GroupVisibility.Private,
                        (int)GroupVisibility.HiddenMembership
                    ];
                }
                else
                {
                    // Public and Private
                    predefinedValues =
                    [
                        (int)GroupVisibility.Public,
                        (int)GroupVisibility.Private
                    ];
                }

                var rangeCtrtIndex = Array.FindIndex(
                    constraints,
                    c => c.Type == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE);

                if (rangeCtrtIndex >= 0)
                {
                    var rangeCtrt = (IAdmValueRangeConstraint)constraints[rangeCtrtIndex];

                    if (!rangeCtrt.AreValuesDenied)
                    {
                        return null;
                    }

                    // Remove denied values from allowed ones,
                    // if constraints denies property values.

                    var deniedValues = AdsiConvert.ToArray<int>(rangeCtrt.Values);

                    return predefinedValues.Filter(v => !deniedValues.Contains((int)v)).ToArray();
                }

                return predefinedValues;
            }

            /// <summary>
            /// Unknown and security groups have no mail format; a new Microsoft 365 group may only
            /// use the default suffix; otherwise all domain suffixes are allowed, sorted.
            /// </summary>
            private EmailFormatExtraDataDto? GetEmailExtraDataFor(AzureADGroupType groupType)
            {
                if (groupType == AzureADGroupType.Unknown ||
                    groupType == AzureADGroupType.Security)
                {
                    return null;
                }

                var domain = Session.Object.GetDomain();

                if (groupType == AzureADGroupType.Microsoft365 &&
                    Session.mode == EditDirectoryValuesMode.CreateObject)
                {
                    return new EmailFormatExtraDataDto()
                    {
                        FormatType = EmailFormatIdType.Microsoft365,
                        Suffixes = new string[] { domain.DefaultUpnSuffix },
                        DefaultSuffix = domain.DefaultUpnSuffix
                    };
                }

                var suffixes = (string[])domain.UpnSuffixes.Clone();

                Array.Sort(suffixes);

                return new EmailFormatExtraDataDto()
                {
                    FormatType = EmailFormatIdType.DefaultSuffix,
                    Suffixes = suffixes,
                    DefaultSuffix = domain.DefaultUpnSuffix
                };
            }

            /// <summary>
            /// Example: security to distribution with 'x@d' remembered sets mail back to 'x@d'. To
            /// security, the current mail is remembered and cleared with a single null. To
            /// Microsoft 365 with a disallowed suffix, the default suffix replaces it and the old
            /// suffix is remembered for a later switch.
            /// </summary>
            private void EnsureMailValueValid(
                AzureADGroupType prevGroupType,
                AzureADGroupType newGroupType,
                int usn,
                SetPropertyValuesResultBuilder? resultBuilder)
            {
                if (prevGroupType == newGroupType)
                {
                    return;
                }

                var mailProperty = Session.GetPropertyState("mail");

                if (mailProperty is null)
                {
                    return;
                }

                if (prevGroupType == AzureADGroupType.Security
                    && lastRemovedMailValue is not null)
                {
                    ModifyValues(
                        mailProperty,
                        new object?[] { lastRemovedMailValue },
                        new int[] { usn },
                        resultBuilder);

                    lastRemovedMailValue = null;
                }

                string? currentMailValue = GetPropertyValue("mail") as string;

                if (string.IsNullOrEmpty(currentMailValue))
                {
                    return;
                }

                if (newGroupType == AzureADGroupType.Security)
                {
                    lastRemovedMailValue = currentMailValue;

                    ModifyValues(
                        mailProperty,
                        new object?[] { null },
                        new int[] { usn },
                        resultBuilder);
                }
                else
                {
                    var currentEmailValue = EmailValue.Parse(currentMailValue);

                    if (string.IsNullOrEmpty(currentEmailValue.Suffix))
                    {
                        return;
                    }

                    if (newGroupType == AzureADGroupType.Microsoft365)
                    {
                        var extraData = GetEmailExtraDataFor(newGroupType);

                        if (extraData is not null
                            && !extraData.Suffixes.Contains(currentEmailValue.Suffix, StringComparer.OrdinalIgnoreCase))
                        {
                            lastReplacedSuffix = currentEmailValue.Suffix;

                            currentEmailValue = new EmailValue()
                            {
                                Username = currentEmailValue.Username,
                                Suffix = extraData.DefaultSuffix
                            };

                            ModifyValues(
                                mailProperty,
                                new object[] { currentEmailValue.ToString() },
                                new int[] { usn },
                                resultBuilder);
                        }
                    }
                    else if (lastReplacedSuffix is not null)
                    {
                        currentEmailValue = new EmailValue()
                        {
                            Username = currentEmailValue.Username,
                            Suffix = lastReplacedSuffix
                        };

                        lastReplacedSuffix = null;

                        ModifyValues(
                            mailProperty,
                            new object[] { currentEmailValue.ToString() },
                            new int[] { usn },
                            resultBuilder);
                    }
                }
            }

            /// <summary>
            /// Keeps the generated username and falls back to the remembered suffix when the
            /// generated value has none; remembered 'x@d' and generated 'y' give 'y@d'.
            /// </summary>
            private void UpdateLastRemovedMailValueWithGenerated(object?[]? values)
            {
                EmailValue? valueToAddSuffix = null;

                if (!string.IsNullOrEmpty(lastRemovedMailValue))
                {
                    valueToAddSuffix = EmailValue.Parse(lastRemovedMailValue);
                }

                var generatedValue = values.IsNullOrEmpty() || values![0] is not string str || string.IsNullOrEmpty(str)
                    ? new EmailValue { Suffix = valueToAddSuffix?.Suffix }
                    : EmailValue.Parse(str);

                if (generatedValue.Suffix is null)
                {
                    generatedValue.Suffix = valueToAddSuffix?.Suffix;
                }

                lastRemovedMailValue = generatedValue.ToString();
            }

            /// <summary>
            /// A Microsoft 365 group that is not private can't be made role-assignable; Usn moves
            /// only when that reason appears or clears.
            /// </summary>
            private void SetIsAssignableToRoleExtraData(PropertyState state)
            {
                var currentExtraData = state.ExtraData as BooleanExtraDataDto;

                var groupType = GetGroupType();
                var visibility = (GroupVisibility?)GetPropertyValue("visibility") ?? GroupVisibility.Unknown;

                var updatedExtraData = new BooleanExtraDataDto
                {
                    CannotSetToTrueReasonId = groupType == AzureADGroupType.Microsoft365 && visibility != GroupVisibility.Private
                        ? "GroupNotPrivate"
                        : null
                };

                state.ExtraData = updatedExtraData;

                if (updatedExtraData.CannotSetToTrueReasonId == currentExtraData?.CannotSetToTrueReasonId)
                {
                    return;
                }

                state.Usn = Session.state.HighestUsn;
            }

            /// <summary>
            /// Manager requirements depend on the group type; extra data and Usn change only when
            /// the type differs from the one recorded.
            /// </summary>
            private void SetManagedByExtraData(PropertyState state)
            {
                var groupType = GetGroupType();

                var currentExtraData = state.ExtraData as DNExtraDataDto;

                if (currentExtraData?.ObjectRequirementsParams?.EntraIdGroupType == groupType)
                {
                    return;
                }

                state.ExtraData = new DNExtraDataDto
                {
                    ObjectRequirementsParams = new GetRequirementsForPropertyValueParamsDto
                    {
                        EntraIdGroupType = groupType
                    }
                };

                state.Usn = Session.state.HighestUsn;
            }

            /// <summary>
            /// Any missing or non-int value reads as Unknown.
            /// </summary>
            private AzureADGroupType GetGroupType()
            {
                object? groupType = GetPropertyValue("adm-AzureGroupType");

                if (groupType is null)
                {
                    return AzureADGroupType.Unknown;
                }

                if (groupType is not int value)
                {
                    return AzureADGroupType.Unknown;
                }

                return (AzureADGroupType)value;
            }
        }

        /// <summary>
        /// Membership type, rules and update schedule come from the group's membership API rather
        /// than from attributes; rules and schedule count as dirty only while membership is
        /// rule-based.
        /// </summary>
        private class RuleBasedMembershipPropertiesHandler : PropertyHandler
        {
            [Flags]
            private enum MembershipProperties
            {
                None = 0,
                Type = 1 << 0,
                Rules = 1 << 1,
                UpdateSchedule = 1 << 2,
            }

            public RuleBasedMembershipPropertiesHandler(
                EditDirectoryValuesSession session,
                PropertyHandler next)
                : base(session, next)
            {
            }

            public override PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context)
            {
                var state = Next!.InitProperty(attributeType, context);

                // For assigned groups in update mode, flags missing permission on the schedule or
                // rules when the user can't set them and they have no value.
                if (state.Is("adm-GroupMembershipType")
                    && GetMembershipType() == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_ASSIGNED
                    && context.AllowedToModifyProps is not null)
                {
                    var extraData = (GroupMembershipTypeExtraDataDto?)state.ExtraData;

                    if (!context.AllowedToModifyProps.Contains("adm-GroupMembershipUpdateScheduleXml")
                        && GetPropertyValue("adm-GroupMembershipUpdateScheduleXml") is null)
                    {
                        extraData ??= new GroupMembershipTypeExtraDataDto();
                        extraData.NoPermsForUpdateSchedule = true;
                    }

                    if (!context.AllowedToModifyProps.Contains("adm-GroupMembershipRulesXml")
                        && GetPropertyValue("adm-GroupMembershipRulesXml") is null)
                    {
                        extraData ??= new GroupMembershipTypeExtraDataDto();
                        extraData.NoPermsForMembershipRules = true;
                    }

                    state.ExtraData = extraData;
                }

                return state;
            }

            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                var propsToFetch = MembershipProperties.None;

                // In create mode these names pass down the chain like ordinary attributes.
                if (Session.mode != EditDirectoryValuesMode.CreateObject)
                {
                    if (properties.Remove("adm-GroupMembershipType"))
                    {
                        propsToFetch |= MembershipProperties.Type;
                    }

                    if (properties.Remove("adm-GroupMembershipRulesXml"))
                    {
                        propsToFetch |= MembershipProperties.Rules;
                    }

                    if (properties.Remove("adm-GroupMembershipUpdateScheduleXml"))
                    {
                        propsToFetch |= MembershipProperties.UpdateSchedule;
                    }
                }

                var map = Next!.LoadValues(properties, failures);

                if (propsToFetch == MembershipProperties.None)
                {
                    return map;
                }

                var group = (IAdmGroup2)Session.Object.GetAdmObject();

                LoadValues(group, propsToFetch, map);

                return map;
            }

            public override IDictionary<string, object?[]> GetValuesToCopy(IAdmObject copyFrom)
            {
                var values = base.GetValuesToCopy(copyFrom);

                if (copyFrom is not IAdmGroup2 srcGroup)
                {
                    return values;
                }

                var propsToFetch = MembershipProperties.None;

                if (values.Remove("adm-GroupMembershipType"))
                {
                    propsToFetch |= MembershipProperties.Type;
                }

                if (values.Remove("adm-GroupMembershipRulesXml"))
                {
                    propsToFetch |= MembershipProperties.Rules;
                }

                if (values.Remove("adm-GroupMembershipUpdateScheduleXml"))
                {
                    propsToFetch |= MembershipProperties.UpdateSchedule;
                }

                if (propsToFetch != MembershipProperties.None)
                {
                    LoadValues(srcGroup, propsToFetch, values);
                }

                return values;
            }

            public override void AddCustomPropertyDependencies(string property, PropertyDependencyBuilder builder)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(property, "adm-GroupMembershipType"))
                {
                    // A membership type change regenerates the rules and schedule values.
                    builder.AddDependency(
                        property,
                        "adm-GroupMembershipRulesXml",
                        PropertyDependencyActions.UpdateValue);

                    builder.AddDependency(
                        property,
                        "adm-GroupMembershipUpdateScheduleXml",
                        PropertyDependencyActions.UpdateValue);
                }

                base.AddCustomPropertyDependencies(property, builder);
            }

            public override void UpdateDependentValues(
                PropertyState propertyState,
                IDictionary<string, object?[]?> generatedValues,
                int usn)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    propertyState.AttributeType.Name,
                    "adm-GroupMembershipRulesXml")
                    || StringComparer.OrdinalIgnoreCase.Equals(
                    propertyState.AttributeType.Name,
                    "adm-GroupMembershipUpdateScheduleXml"))
                {
                    // Dirty state is adjusted before the base applies the generated value.
                    AdjustRuleBasedOnlyPropertyDirtyState(propertyState);
                }

                base.UpdateDependentValues(propertyState, generatedValues, usn);
            }

            public override void ModifyValues(
                PropertyState propertyState,
                object?[] values,
                int[] usns,
                SetPropertyValuesResultBuilder? resultBuilder)
            {
                base.ModifyValues(propertyState, values, usns, resultBuilder);

                if (StringComparer.OrdinalIgnoreCase.Equals(
                    propertyState.AttributeType.Name,
                    "adm-GroupMembershipRulesXml")
                        || StringComparer.OrdinalIgnoreCase.Equals(
                        propertyState.AttributeType.Name,
                        "adm-GroupMembershipUpdateScheduleXml"))
                {
                    AdjustRuleBasedOnlyPropertyDirtyState(propertyState);
                }
            }

            private void LoadValues(
                IAdmGroup2 group,
                MembershipProperties propsToFetch,
                IDictionary<string, object?[]?> container)
            {
                if ((propsToFetch & MembershipProperties.Type) != 0)
                {
                    container["adm-GroupMembershipType"] = new object?[] { (int)group.MembershipType };
                }

                if ((propsToFetch & MembershipProperties.Rules) != 0)
                {
                    var rules = group.MembershipRules.ToDto();

                    container["adm-GroupMembershipRulesXml"] =
                        new object[] { new MembershipRulesValueDto() { Rules = rules } };
                }

                if ((propsToFetch & MembershipProperties.UpdateSchedule) != 0)
                {
                    var schedule = AdmRecurrencePattern.ToDto(group.MembershipUpdateSchedule, Session.Object.ClientContext?.TimeZone);

                    container["adm-GroupMembershipUpdateScheduleXml"] = new object[] { schedule };
                }
            }

            /// <summary>
            /// Rule-based: values changed since load become dirty when the user may modify them.
            /// Any other membership type leaves both clean so they are not written.
            /// </summary>
            private void AdjustRuleBasedOnlyPropertyDirtyState(PropertyState propertyState)
            {
                var memberhipType = GetMembershipType();

                if (Session.state.Values.TryGetValue(propertyState.AttributeType.Name, out var currentValues))
                {
                    if (memberhipType == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED)
                    {
                        if (!propertyState.NoPermissions && !currentValues.AllValuesOriginal())
                        {
                            currentValues.Dirty = true;
                        }
                    }
                    else
                    {
                        currentValues.Dirty = false;
                    }
                }
            }

            /// <summary>
            /// A missing type reads as assigned; a non-int value throws on the cast.
            /// </summary>
            private ADM_GROUPMEMBERSHIPTYPE_ENUM GetMembershipType()
            {
                int? membershipTypeObj = (int?)GetPropertyValue("adm-GroupMembershipType");

                if (!membershipTypeObj.HasValue)
                    return ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_ASSIGNED;
                else
                    return (ADM_GROUPMEMBERSHIPTYPE_ENUM)membershipTypeObj.Value;
            }
        }

        /// <summary>
        /// Mail for Azure AD objects is generated from mailNickname's template: mail's own template
        /// is dropped, mailNickname's is reused for mail with a modifier that appends a suffix, and
        /// references to mailNickname point to mail.
        /// </summary>
        private class AzureADMailPropertyHandler : PropertyHandler
        {
            public AzureADMailPropertyHandler(
                EditDirectoryValuesSession session,
                PropertyHandler? next)
                : base(session, next)
            {
            }

            public override void InitValueGeneration(
                string property,
                object? valueForGeneration,
                Dictionary<string, object?[]> valueMap,
                ResolveValueReferenceContext context)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(property, "mail"))
                {
                    return;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(property, "mailNickname"))
                {
                    // mailNickname itself gets no template here, only mail does.
                    valueMap.Add("mail", new object?[] { valueForGeneration });

                    IGeneratedValueModifier modifier = new MailGeneratedValueModifier(this);

                    context.RegisterValueModifier("mail", modifier);

                    return;
                }

                base.InitValueGeneration(property, valueForGeneration, valueMap, context);
            }

            public override void AddValueReferenceDependency(
                string property,
                string referencedProperty,
                PropertyDependencyBuilder builder)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(property, "mailNickname"))
                {
                    property = "mail";
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(referencedProperty, "mailNickname"))
                {
                    referencedProperty = "mail";
                }

                base.AddValueReferenceDependency(property, referencedProperty, builder);
            }

            public override PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context)
            {
                var state = Next!.InitProperty(attributeType, context);

                if (StringComparer.OrdinalIgnoreCase.Equals(
                    attributeType.Name,
                    "mail"))
                {
                    SetEmailExtraData(state);
                }

                return state;
            }

            public override void UpdateProperty(PropertyState state)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    state.AttributeType.Name,
                    "mail"))
                {
                    SetEmailExtraData(state);

                    return;
                }

                base.UpdateProperty(state);
            }

            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                return Next!.LoadValues(properties, failures);
            }

            public override void ValidateValues(PropertyState property, PropertyValuesState values)
            {
                // Mail errors are always cleared, so format constraints never flag mail.
                if (property.Is("mail"))
                {
                    values.ClearErrors();
                }
                else
                {
                    base.ValidateValues(property, values);
                }
            }

            /// <summary>
            /// All domain suffixes are allowed, sorted, with the domain default preselected.
            /// </summary>
            protected virtual EmailFormatExtraDataDto? GetEmailExtraData()
            {
                var domain = Session.Object.GetDomain();

                var suffixes = (string[])domain.UpnSuffixes.Clone();

                Array.Sort(suffixes);

                return new EmailFormatExtraDataDto()
                {
                    FormatType = EmailFormatIdType.DefaultSuffix,
                    Suffixes = suffixes,
                    DefaultSuffix = domain.DefaultUpnSuffix
                };
            }

            /// <summary>
            /// Replaced only when the format type differs; a change in the suffix list alone does
            /// not refresh it.
            /// </summary>
            private void SetEmailExtraData(PropertyState state)
            {
                var currentExtraData = state.ExtraData as EmailFormatExtraDataDto;
                var updatedExtraData = GetEmailExtraData();

                if (currentExtraData?.FormatType == updatedExtraData?.FormatType)
                {
                    return;
                }

                state.ExtraData = updatedExtraData;

                state.Usn = Session.state.HighestUsn;
            }

            /// <summary>
            /// Turns a generated alias into a full address: the alias modifier adjusts the name and
            /// the suffix comes from the current mail value, else the default suffix. Without an
            /// email format the value passes unchanged.
            /// </summary>
            private class MailGeneratedValueModifier : IGeneratedValueModifier
            {
                private readonly MailNicknameGeneratedValueModifier aliasModifier;
                private readonly AzureADMailPropertyHandler handler;

                public MailGeneratedValueModifier(AzureADMailPropertyHandler handler)
                {
                    aliasModifier =
                        new MailNicknameGeneratedValueModifier(
                            DirectoryTypes.AzureAD,
                            handler.Session.Object.ObjectClass.Name);

                    this.handler = handler;
                }

                public object? Modify(object? value)
                {
                    if (value is not string stringValue)
                    {
                        return value;
                    }

                    var emailExtraData = handler.GetEmailExtraData();

                    if (emailExtraData is null)
                    {
                        return value;
                    }

                    var currentMailValue = handler.GetPropertyValue("mail") as string;
                    string? mailSuffix = null;

                    if (currentMailValue is not null)
                    {
                        int atIndex = currentMailValue.LastIndexOf('@');

                        if (atIndex >= 0)
                        {
                            mailSuffix = currentMailValue.Substring(atIndex + 1);
                        }
                    }

                    if (string.IsNullOrEmpty(mailSuffix))
                    {
                        mailSuffix = emailExtraData.DefaultSuffix;
                    }

                    return $"{aliasModifier.Modify(stringValue)}@{mailSuffix}";
                }
            }
        }

        /// <summary>
        /// Resource capacity may not go below zero; the upper bound stays whatever the schema
        /// gives.
        /// </summary>
        private class CapacityPropertyHandler : PropertyHandler
        {
            public CapacityPropertyHandler(EditDirectoryValuesSession session, PropertyHandler next)
                : base(session, next)
            {
            }

            public override PropertyState InitProperty(
                AttributeType attributeType,
                InitPropertiesContext context)
            {
                var state = Next!.InitProperty(attributeType, context);

                if (StringComparer.OrdinalIgnoreCase.Equals(attributeType.Name, "msExchResourceCapacity"))
                {
                    state.Range = new PropertyValueRange
                    {
                        Min = 0
                    };
                }

                return state;
            }

            public override IDictionary<string, object?[]?> LoadValues(
                ISet<string> properties,
                IList<GetPropertyValuesFailureDto>? failures)
            {
                return Next!.LoadValues(properties, failures);
            }
        }

        /// <summary>
        /// Splits at the last '@': 'a@b@c' gives username 'a@b' and suffix 'c'; ToString omits '@'
        /// when the suffix is empty.
        /// </summary>
        private class EmailValue
        {
            public string? Username { get; init; }
            public string? Suffix { get; set; }

            public override string ToString()
            {
                if (string.IsNullOrEmpty(Suffix))
                {
                    return Username!;
                }

                return $"{Username}@{Suffix}";
            }

            public static EmailValue Parse(string value)
            {
                int atIndex = value.LastIndexOf('@');

                if (atIndex < 0)
                {
                    return new EmailValue { Username = value };
                }

                return new EmailValue
                {
                    Username = value.Substring(0, atIndex),
                    Suffix = value.Substring(atIndex + 1)
                };
            }
        }

        #endregion

        #region Fields

        private const int sessionIdLength = 16;
        /// <summary>
        /// Idle lifetime in minutes, applied at creation and by Prolong.
        /// </summary>
        private const int sessionIdleTimeMin = 3;

        private const int modificationMinUsn = 1;
        /// <summary>
        /// Shared array holding index 0, returned as the modified index list for single-value
        /// changes; callers must not write to it.
        /// </summary>
        private static readonly int[] singleIndexArray = new int[1];

        /// <summary>
        /// Account properties set through InitM365AccountProperties; they are excluded from default
        /// value generation and from the missing required list.
        /// </summary>
        private static readonly string[] m365Properties = new string[]
        {
            "adm-O365AccountLocation",
            "adm-O365AccountLicenses",
            "adm-O365AccountBlocked"
        };

        private readonly string id;
        private readonly EditDirectoryValuesMode mode;
        /// <summary>
        /// When true, names unknown to the schema or not valid for the object class are still
        /// initialized, unknown ones as strings.
        /// </summary>
        private readonly bool allowNonSuitableProperties;
        private readonly AdmObjectHolder @object;
        /// <summary>
        /// Source object bound when the session copies values from another object.
        /// </summary>
        private readonly IAdmObject? copyFrom;
        /// <summary>
        /// Property pattern items for this object, keyed by property name.
        /// </summary>
        private readonly IDictionary<string, PropertyPatternItem> ppItems;
        /// <summary>
        /// Holds value templates from pattern defaults and resolves them against current session
        /// values.
        /// </summary>
        private readonly ValueReferenceResolver valueReferenceResolver;
        private readonly SessionState state;
        /// <summary>
        /// Created on first binary value or blob call, so sessions without binary data never touch
        /// disk.
        /// </summary>
        private readonly Lazy<BlobStorage> blobs;
        /// <summary>
        /// Head of the handler chain that BuildPropertyHandlers assembles.
        /// </summary>
        private readonly PropertyHandler propertyHandler;

        #endregion

        #region Constructors

        public EditDirectoryValuesSession(CreateSessionParams parameters)
        {
            ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));

            if (parameters.DirectoryObject == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorPropertyNotSetTemplate, "DirectoryObject"));
            }

            if (parameters.Properties == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorPropertyNotSetTemplate, "Properties"));
            }

            // The id also names the blob folder, so it is set before blobs is created.
            id = AdsiHelper.GenerateRandomKey(sessionIdLength);

            // blobs must exist before the object holder, since converting initial values may need
            // the binary converter.
            blobs = new Lazy<BlobStorage>(() => new BlobStorage(id));
            @object = new AdmObjectHolder(
                (IAdmObject)parameters.DirectoryObject,
                ConvertInitialValuesFromDto(parameters.InitialValues));

            mode = parameters.Mode;
            allowNonSuitableProperties = parameters.AllowNonSuitableProperties;

            // Handlers come before the resolver, because CreateValueReferenceResolver asks them to
            // register templates.
            propertyHandler = BuildPropertyHandlers();

            state = new SessionState
            {
                ExpiresAtUtc = DateTime.UtcNow.AddMinutes(sessionIdleTimeMin)
            };

            // Pattern items and the resolver must exist before InitProperties, which reads pattern
            // items and builds dependencies from the resolver's templates.
            ppItems = Object.LoadPropertyPatternItems(allowNonSuitableProperties);
            valueReferenceResolver = CreateValueReferenceResolver(parameters, ppItems, state);

            InitProperties(parameters.Properties, false);

            if (mode == EditDirectoryValuesMode.CreateObject)
            {
                // Runs after InitProperties so requested properties are no longer counted as
                // missing.
                InitMissingRequiredProperties();
            }

            LoadValues(parameters.Properties);

            // Generated values are present only in 'create object' mode
            if (mode == EditDirectoryValuesMode.CreateObject)
            {
                GenerateDefaultValues(parameters.Properties);
            }

            if (parameters.CopyFrom != null)
            {
                copyFrom = AdmObjectBinder.BindToObject(
                    parameters.CopyFrom,
                    Object.ClientContext,
                    Object.Pipelined, null);

                // Copied values use USN 2, above the 1 of generated defaults and the 0 of loaded
                // values, so the USN check accepts them over both.
                int usn = 2;

                CopyValueFromObject(usn);
            }

            // Refreshes every property's info once values are final, so rules based on current
            // values, such as required location, see them.
            UpdateAllProperties();
        }

        #endregion

        #region IEditDirectoryValuesSession2 implementation

        public string Id => id;

        public DateTime ExpiresAtUtc
        {
            get { lock (state) { return state.ExpiresAtUtc; } }
        }

        /// <summary>
        /// Implicit properties are omitted.
        /// </summary>
        public PropertyInfoDto[] GetProperties()
        {
            lock (state)
            {
                var list = new List<PropertyInfoDto>(state.Properties.Count);

                foreach (var prop in state.Properties)
                {
                    if (!prop.Value.Implicit)
                        list.Add(prop.Value.GetPropertyDto());
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Makes the visible set equal to the list: new names are initialized, loaded and, in
        /// create mode, given defaults. Implicit names become visible and, if changed since load,
        /// dirty unless permission is missing in update mode; unlisted visible names become
        /// implicit and clean, keeping their values.
        /// </summary>
        public Task SetProperties(string[] properties)
        {
            ExceptionHelper.ThrowIfNull(properties, nameof(properties));

            lock (state)
            {
                var propsToRemove = new HashSet<string>(
                    state.Properties.Where(p => !p.Value.Implicit).Select(p => p.Key),
                    StringComparer.OrdinalIgnoreCase);

                var propsToAdd = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var prop in properties)
                {
                    propsToRemove.Remove(prop);

                    if (!state.Properties.TryGetValue(prop, out var propertyState))
                    {
                        propsToAdd.Add(prop);
                    }
                    else if (propertyState.Implicit)
                    {
                        propertyState.Implicit = false;

                        if (state.Values.TryGetValue(prop, out var values))
                        {
                            if (!values.Dirty && !values.AllValuesOriginal())
                            {
                                if (mode != EditDirectoryValuesMode.UpdateObject || !propertyState.NoPermissions)
                                {
                                    values.Dirty = true;
                                }
                            }
                        }
                    }
                }

                foreach (var prop in propsToRemove)
                {
                    if (state.Properties.TryGetValue(prop, out var propertyState) && !propertyState.Implicit)
                    {
                        propertyState.Implicit = true;

                        if (state.Values.TryGetValue(prop, out var values))
                        {
                            values.Dirty = false;
                        }
                    }
                }

                if (propsToAdd.Count > 0)
                {
                    InitProperties(propsToAdd, false);
                    LoadValues(propsToAdd);

                    if (mode == EditDirectoryValuesMode.CreateObject)
                    {
                        GenerateDefaultValues(propsToAdd);
                    }

                    UpdateAllProperties();
                }
            }

            return Task.CompletedTask;
        }

        public string[] GetMissingRequiredProperties()
        {
            lock (state)
            {
                return state.MissingRequiredProperties!;
            }
        }

        /// <summary>
        /// Includes values of implicit and helper-only properties too.
        /// </summary>
        public PropertyValuesDto[] GetValues()
        {
            lock (state)
            {
                var list = new List<PropertyValuesDto>(state.Properties.Count);

                foreach (var kvp in state.Values)
                {
                    list.Add(kvp.Value.ToDto(kvp.Key));
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Records the highest client USN first and pauses generation for the edited names until
        /// the finally block, even on failure. Unknown names are initialized as implicit, and names
        /// still without state are ignored.
        /// </summary>
        public Task<SetPropertyValuesResultDto> SetValues(PropertyValuesDto[] modifications)
        {
            ExceptionHelper.ThrowIfNull(modifications, nameof(modifications));

            lock (state)
            {
                foreach (var m in modifications)
                {
                    UpdateHighestUsn(m.Usns);
                }

                SetValueGenerationEnabled(modifications.Select(m => m.PropertyName), false);

                try
                {
                    EnsureAllPropertiesInitialized(modifications.Select(m => m.PropertyName));

                    var resultBuilder = new SetPropertyValuesResultBuilder(this);

                    foreach (var m in modifications)
                    {
                        if (state.Properties.TryGetValue(m.PropertyName, out var property))
                        {
                            var valueConverter = GetValueConvertor(property.AttributeType);

                            var values = Array.ConvertAll(m.Values, valueConverter.FromDto);

                            propertyHandler.ModifyValues(property, values, m.Usns, resultBuilder);
                        }
                    }

                    return Task.FromResult(resultBuilder.Build());
                }
                finally
                {
                    SetValueGenerationEnabled(modifications.Select(m => m.PropertyName), true);
                }
            }
        }

        /// <summary>
        /// Initializes the three account properties as implicit if needed and lets the handler
        /// chain set them at the given USN.
        /// </summary>
        public Task<SetPropertyValuesResultDto> InitM365AccountProperties(int usn)
        {
            lock (state)
            {
                UpdateHighestUsn(usn);

                var resultBuilder = new SetPropertyValuesResultBuilder(this);

                EnsureAllPropertiesInitialized(m365Properties);
                propertyHandler.InitM365AccountProperties(usn, resultBuilder);

                return Task.FromResult(resultBuilder.Build());
            }
        }

        /// <summary>
        /// Reloads the named properties and stores them clean at USN 0, discarding edits; only
        /// dependents' info rebuild is reported, and unknown names are skipped.
        /// </summary>
        public Task<SetPropertyValuesResultDto> ResetModifications(string[] properties)
        {
            ArgumentNullException.ThrowIfNull(properties);

            lock (state)
            {
                var props = new HashSet<string>(properties, StringComparer.OrdinalIgnoreCase);

                var values = propertyHandler.LoadValues(props, null);

                var resultBuilder = new SetPropertyValuesResultBuilder(this);

                foreach (var propName in properties)
                {
                    if (state.Properties.TryGetValue(propName, out var propState))
                    {
                        var valueConverter = GetValueConvertor(propName);

                        if (values.TryGetValue(propName, out object?[]? value))
                        {
                            SetValues(propName, valueConverter, value!, 0);
                        }
                        else
                        {
                            SetValues(propName, valueConverter, Array.Empty<object>(), 0);
                        }

                        resultBuilder.AddUpdatedProperty(propState,
                            PropertyDependencyActions.UpdatePropertyInfo);
                    }
                }

                return Task.FromResult(resultBuilder.Build());
            }
        }

        #endregion

        #region IEditDirectoryValuesSession implementation

        /// <summary>
        /// Client uploads are checked against the per-value and per-session size limits.
        /// </summary>
        public string AddBlobValue(byte[] value)
        {
            ExceptionHelper.ThrowIfNull(value, nameof(value));

            var blobStorage = blobs.Value;
            var blobId = blobStorage.AddValue(value, checkSizeLimit: true);

            return blobId.ToString();
        }

        /// <summary>
        /// Malformed ids throw from Parse; unknown ids return null.
        /// </summary>
        public byte[]? GetBlobValue(string valueId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(valueId, nameof(valueId));
            var blobId = BlobId.Parse(valueId);

            if (!blobs.Value.TryGet(blobId, out var value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Malformed ids give false instead of throwing.
        /// </summary>
        public bool HasBlobValue(string valueId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(valueId, nameof(valueId));

            if (!BlobId.TryParse(valueId, out var blobId))
            {
                return false;
            }

            return blobs.Value.HasValue(blobId);
        }

        /// <summary>
        /// Avoids creating storage just to report that nothing is stored.
        /// </summary>
        public string[] GetAllBlobIds()
        {
            if (!blobs.IsValueCreated)
            {
                return Array.Empty<string>();
            }

            return blobs.Value.GetAllIds();
        }

        public void Prolong()
        {
            lock (state)
            {
                state.ExpiresAtUtc = DateTime.UtcNow.AddMinutes(sessionIdleTimeMin);
            }
        }

        public GetPropertyValuesFailureDto[] GetValueFailures()
        {
            lock (state)
            {
                return state.GetValuesFailures.ToArray();
            }
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Deletes blob files only if storage was ever created.
        /// </summary>
        public void Dispose()
        {
            if (blobs.IsValueCreated)
            {
                blobs.Value.Dispose();
            }
        }

        #endregion

        internal AdmObjectHolder Object => @object;

        private PropertyPatternItem? GetPropertyPatternItem(string property)
        {
            if (!ppItems.TryGetValue(property, out var item))
            {
                return null;
            }

            return item;
        }

        /// <summary>
        /// Gathers pattern defaults that apply in the current mode into templates through the
        /// handler chain, skipping account properties; the context reads live session values
        /// through the retriever.
        /// </summary>
        private ValueReferenceResolver CreateValueReferenceResolver(
            CreateSessionParams parameters,
            IDictionary<string, PropertyPatternItem> propertyPatternItems,
            SessionState sessionState)
        {
            var objectClassName = AdsiHelper.GetObjectClassName(parameters.DirectoryObject);

            var context = new ResolveValueReferenceContext(
                new SchemaBasedPropertyAliasResolver(
                    objectClassName,
                    ServiceDirectorySchemaProvider.Schema,
                    AttributeAliasCache.Instance.GetAttributeAliases()),
                new SessionPropertyValueRetriever(sessionState),
                new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema))
            {
                ObjectClass = objectClassName,
                DirectoryTypes = (DirectoryTypes)parameters.DirectoryObject.DirectoryType
            };

            var defaultValueMap = new Dictionary<string, object?[]>(
                propertyPatternItems.Count,
                StringComparer.OrdinalIgnoreCase);

            foreach (var kvp in propertyPatternItems)
            {
                if (kvp.Value.DefaultValue is not null)
                {
                    // && binds tighter than ||, so a default is skipped in create mode unless
                    // generated during creating, and in update mode unless generated during
                    // editing.
                    if (parameters.Mode == EditDirectoryValuesMode.CreateObject
                        && !kvp.Value.GenerateDefaultValueDuringCreating
                        || parameters.Mode == EditDirectoryValuesMode.UpdateObject
                        && !kvp.Value.GenerateDefaultValueDuringEditing)
                    {
                        continue;
                    }

                    if (!m365Properties.Contains(kvp.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        propertyHandler.InitValueGeneration(
                            kvp.Value.PropertyName,
                            kvp.Value.DefaultValue,
                            defaultValueMap,
                            context);
                    }
                }
            }

            return new ValueReferenceResolver(defaultValueMap, context);
        }

        /// <summary>
        /// Only the first entry per name counts, and empty value lists become empty arrays; no
        /// input gives null.
        /// </summary>
        private IDictionary<string, object?[]>? ConvertInitialValuesFromDto(
            PropertyInitialValuesDto[]? dtos)
        {
            if (dtos.IsNullOrEmpty())
            {
                return null;
            }

            var map = new Dictionary<string, object?[]>(dtos!.Length, StringComparer.OrdinalIgnoreCase);

            foreach (var valueDto in dtos)
            {
                if (!map.ContainsKey(valueDto.PropertyName))
                {
                    var converter = GetValueConvertor(valueDto.PropertyName);

                    if (valueDto.Values.IsNullOrEmpty())
                    {
                        map.Add(valueDto.PropertyName, Array.Empty<object>());
                    }
                    else
                    {
                        map.Add(
                            valueDto.PropertyName,
                            Array.ConvertAll(
                                valueDto.Values,
                                (DirectoryValueDto v) => (object?)converter.FromDto(v)));
                    }
                }
            }

            return map;
        }

        /// <summary>
        /// AzureADGroupPropertiesHandler derives from AzureADMailPropertyHandler, so Azure AD
        /// groups also get mail generation. Example for an on-premises group: calls enter
        /// RuleBasedMembership, then PrimaryManagedBy, then Default.
        /// </summary>
        private PropertyHandler BuildPropertyHandlers()
        {
            // order of execution: first...last
            // order of calling next: last...first

            PropertyHandler ph = new DefaultPropertyHandler(this);

            if (Object.IsUser)
            {
                ph = new UsernameHandler(this, ph);
                ph = new M365AccountPropertiesHandler(this, ph);

                if (Object.IsResource && Object.DirectoryType == DirectoryType.AzureAD)
                {
                    ph = new AzureADMailPropertyHandler(this, ph);
                }
            }

            if (Object.IsGroup)
            {
                if (Object.DirectoryType == DirectoryType.OnPremise)
                {
                    ph = new PrimaryManagedByHandler(this, ph);
                }

                if (Object.DirectoryType == DirectoryType.AzureAD)
                {
                    ph = new AzureADGroupPropertiesHandler(this, ph);
                }

                ph = new RuleBasedMembershipPropertiesHandler(this, ph);
            }

            if (Object.IsResource || Object.IsUser)
            {
                ph = new CapacityPropertyHandler(this, ph);
            }

            return ph;
        }

        /// <summary>
        /// Applies copied values through the chain at one USN with no result builder; properties
        /// the copy brings in are initialized as implicit.
        /// </summary>
        private void CopyValueFromObject(int usn)
        {
            var values = propertyHandler.GetValuesToCopy(copyFrom!);

            if (values.Count == 0)
            {
                return;
            }

            SetValueGenerationEnabled(values.Keys, false);

            try
            {
                EnsureAllPropertiesInitialized(values.Keys);

                foreach (var kvp in values)
                {
                    if (state.Properties.TryGetValue(kvp.Key, out var propertyState))
                    {
                        var usns = new int[kvp.Value.Length];

                        for (int i = 0; i < usns.Length; i++) usns[i] = usn;

                        propertyHandler.ModifyValues(propertyState, kvp.Value, usns, null);
                    }
                }
            }
            finally
            {
                SetValueGenerationEnabled(values.Keys, true);
            }
        }

        private void SetValueGenerationEnabled(IEnumerable<string> props, bool enable)
        {
            foreach (string prop in props)
            {
                if (enable)
                {
                    valueReferenceResolver.EnableGenerationForProperty(prop);
                }
                else
                {
                    valueReferenceResolver.DisableGenerationForProperty(prop);
                }
            }
        }

        /// <summary>
        /// Only names without a PropertyState are initialized, all as implicit.
        /// </summary>
        private void EnsureAllPropertiesInitialized(IEnumerable<string> props)
        {
            List<string>? newProps = null;

            foreach (var prop in props)
            {
                if (!state.Properties.ContainsKey(prop))
                {
                    if (newProps is null)
                    {
                        newProps = new List<string>();
                    }

                    newProps.Add(prop);
                }
            }

            if (newProps is not null)
            {
                InitProperties(newProps, true);
            }
        }

        /// <summary>
        /// Dependencies are built from this batch's names only. Names are skipped when empty,
        /// already present, unknown to the schema unless allowed, or not valid for the object
        /// class.
        /// </summary>
        private void InitProperties(ICollection<string> propertyNames, bool implicitProps)
        {
            var initContext = new InitPropertiesContext
            {
                DependenciesBuilder = BuildDependentPropertiesMap(propertyNames),
                ImplicitProps = implicitProps
            };

            string forestName = Object.GetForestName();
            var schema = ServiceDirectorySchemaProvider.Schema;
            var queries = schema.GetQueries(forestName);

            // The schema query counts the RDN as required.
            initContext.RequiredProps = queries.CollectAttributes(
                Object.ObjectClass.Name,
                (QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.GetOptionalAttributes) | QueryAttributeOptions.TreatRdnAsRequired);

            ISet<string>? suitableProps = null;

            if (!allowNonSuitableProperties)
            {
                suitableProps = queries.CollectAttributes(
                    Object.ObjectClass.Name,
                    (QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.GetOptionalAttributes));
            }

            if (mode == EditDirectoryValuesMode.UpdateObject)
            {
                var allowedToModifyProps = Object.GetAllowedToModifyProperties();

                initContext.AllowedToModifyProps = new HashSet<string>(
                    allowedToModifyProps, StringComparer.OrdinalIgnoreCase);

                var syncPendingProps = Object.GetSyncPendingProperties();

                if (!syncPendingProps.IsNullOrEmpty())
                {
                    initContext.SyncPendingProperties = new HashSet<string>(
                        syncPendingProps, StringComparer.OrdinalIgnoreCase);
                }
            }

            foreach (var prop in propertyNames)
            {
                if (string.IsNullOrEmpty(prop))
                {
                    continue;
                }

                if (state.Properties.ContainsKey(prop))
                {
                    continue;
                }

                var attributeType = schema.TryGetAttributeType(prop);

                if (attributeType is null)
                {
                    if (!allowNonSuitableProperties)
                    {
                        continue;
                    }

                    // No information about property in directory schema.

                    attributeType = CreateAttributeTypeForUnknownProperty(prop);
                }

                if (suitableProps != null && !suitableProps.Contains(attributeType.Name))
                {
                    continue;
                }

                InitProperty(attributeType, initContext);
            }
        }

        /// <summary>
        /// Builds a string-syntax attribute with a fixed identifier string and an empty GUID.
        /// </summary>
        private static AttributeType CreateAttributeTypeForUnknownProperty(string property)
        {
            var builder = new AttributeTypeBuilder(
                property,
                "0.0.0.0",
                Guid.Empty);

            builder.SetSyntax(SyntaxType.String);

            var context = new BuildSchemaContext(new Dictionary<SyntaxIdentifier, Syntax>());

            return new AttributeType(builder, context);
        }

        /// <summary>
        /// Add throws on a duplicate name; InitProperties checks first.
        /// </summary>
        private void InitProperty(AttributeType attributeType, InitPropertiesContext context)
        {
            var property = propertyHandler.InitProperty(attributeType, context);

            state.Properties.Add(attributeType.Name, property);
        }

        private void UpdateAllProperties()
        {
            foreach (var kvp in state.Properties)
            {
                propertyHandler.UpdateProperty(kvp.Value);
            }
        }

        /// <summary>
        /// Edges come from every template's references, scanning only its first value, plus handler
        /// rules for this batch's names; indirect edges are then closed.
        /// </summary>
        private PropertyDependencyBuilder BuildDependentPropertiesMap(
            ICollection<string> propertyNames)
        {
            var builder = new PropertyDependencyBuilder();

            foreach (var valueEntry in valueReferenceResolver.ValuesWithValueReferences)
            {
                if (valueEntry.Value.Length == 0)
                {
                    continue;
                }

                var valueReferences = valueEntry.Value[0].FindAllValueReferences();

                if (valueReferences.Count != 0)
                {
                    foreach (var vr in valueReferences)
                    {
                        propertyHandler.AddValueReferenceDependency(
                            valueEntry.Key,
                            vr.ResolvedPropertyName,
                            builder);
                    }
                }
            }

            foreach (var prop in propertyNames)
            {
                propertyHandler.AddCustomPropertyDependencies(
                    prop,
                    builder);
            }

            builder.BuildIndirectDependencies();

            return builder;
        }

        /// <summary>
        /// Lists names required by schema or pattern that are valid for the class, writable on
        /// create and not visibly requested; account properties, the delegated MSA state and, for
        /// resources, logon names are excluded.
        /// </summary>
        private void InitMissingRequiredProperties()
        {
            string forestName = Object.GetForestName();
            var schema = ServiceDirectorySchemaProvider.Schema;
            var queries = schema.GetQueries(forestName);

            var allowedProps = queries.CollectAttributes(Object.ObjectClass.Name, (QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.GetOptionalAttributes));

            var requiredProps = queries.CollectAttributes(
                Object.ObjectClass.Name,
                (QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.GetOptionalAttributes) | QueryAttributeOptions.TreatRdnAsRequired);

            var missedProps = requiredProps.Concat(ppItems.Where(p => p.Value.IsPropertyRequired).Select(p => p.Key));

            var missingRequiredProps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var prop in missedProps)
            {
                if (allowedProps.Contains(prop)
                    && schema.GetAttributeType(prop).CanWriteOnCreate)
                {
                    if (!state.Properties.TryGetValue(prop, out var property) || property.Implicit)
                    {
                        missingRequiredProps.Add(prop);
                    }
                }
            }

            missingRequiredProps.ExceptWith(m365Properties);
            missingRequiredProps.Remove("msDS-DelegatedMSAState");

            if (Object.IsResource)
            {
                missingRequiredProps.Remove("userPrincipalName");
                missingRequiredProps.Remove("sAMAccountName");
            }

            state.MissingRequiredProperties = missingRequiredProps.ToArray();
        }

        /// <summary>
        /// Loads requested names plus everything their templates reference, skipping names that
        /// already have values. Requested names still without values get one null value at USN 0,
        /// and old failures for the names are dropped before new ones are added.
        /// </summary>
        private void LoadValues(ICollection<string> properties)
        {
            var propsToLoad = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var prop in properties)
            {
                propsToLoad.Add(prop);

                // Include properties used in value references
                AddPropertiesUsedInValuesRefs(prop, propsToLoad);
            }

            propsToLoad.ExceptWith(state.Values.Keys);

            ResetFailures(propsToLoad);

            var container = new List<GetPropertyValuesFailureDto>();

            var values = propertyHandler.LoadValues(propsToLoad, container);

            foreach (var kvp in values)
            {
                var valueConverter = GetValueConvertor(kvp.Key);

                SetValues(kvp.Key, valueConverter, kvp.Value!, 0);
            }

            foreach (var prop in properties)
            {
                if (!state.Values.ContainsKey(prop))
                {
                    var valueConverter = GetValueConvertor(prop);

                    SetValues(prop, valueConverter, Array.Empty<object>(), 0);
                }
            }

            SetFailures(container);
        }

        /// <summary>
        /// Walks backwards so RemoveAt doesn't shift unvisited entries; a failure on [a, b] with a
        /// reloaded keeps [b], and one left with no names is removed.
        /// </summary>
        private void ResetFailures(ISet<string> properties)
        {
            for (int i = state.GetValuesFailures.Count - 1; i >= 0; i--)
            {
                var failure = state.GetValuesFailures[i];

                if (failure.Properties.Any(x => properties.Contains(x)))
                {
                    List<string>? props = null;

                    foreach (var p in failure.Properties)
                    {
                        if (!properties.Contains(p))
                        {
                            props ??= new List<string>();
                            props.Add(p);
                        }
                    }

                    if (props is null)
                    {
                        state.GetValuesFailures.RemoveAt(i);
                    }
                    else
                    {
                        failure.Properties = props.ToArray();
                    }
                }
            }
        }

        private void SetFailures(IList<GetPropertyValuesFailureDto> failures)
        {
            foreach (var failure in failures)
            {
                state.GetValuesFailures.Add(failure);
            }
        }

        /// <summary>
        /// Recursive; Add returning false stops revisits, so reference cycles end.
        /// </summary>
        private void AddPropertiesUsedInValuesRefs(string propertyName, HashSet<string> container)
        {
            if (!valueReferenceResolver.ValuesWithValueReferences.TryGetValue(propertyName, out var valueReferences)
                || valueReferences is null || valueReferences.Length == 0)
            {
                return;
            }

            foreach (var valueRefs in valueReferences)
            {
                foreach (var valueReference in valueRefs.FindAllValueReferences())
                {
                    if (container.Add(valueReference.ResolvedPropertyName))
                    {
                        AddPropertiesUsedInValuesRefs(valueReference.ResolvedPropertyName, container);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves all templates once under the client's localization, then applies results at USN
        /// 1 to listed properties that are not dirty, leaving client edits alone.
        /// </summary>
        private void GenerateDefaultValues(ICollection<string> properties)
        {
            IDictionary<string, object?[]> generatedValueMap;

            using (LocalizationContext.SetCustom(new ClientLocalizationContext(@object.ClientContext)))
            {
                generatedValueMap = valueReferenceResolver.ResolveAllValueReferences(true);
            }

            foreach (var prop in properties)
            {
                if (!state.Values.TryGetValue(prop, out var values) || !values.Dirty)
                {
                    if (state.Properties.TryGetValue(prop, out var propertyState))
                    {
                        propertyHandler.UpdateDependentValues(propertyState, generatedValueMap!, 1);
                    }
                }
            }
        }

        /// <summary>
        /// For each changed index, resolves templates depending on that value and applies them to
        /// each UpdateValue dependent at the triggering value's USN.
        /// </summary>
        private void UpdateDependentPropertyValues(PropertyState propertyState, IList<int> valueIndexes)
        {
            if (!state.Values.TryGetValue(propertyState.AttributeType.Name, out var valuesState))
            {
                return;
            }

            if (propertyState.Dependencies is null)
            {
                return;
            }

            foreach (var valueIndex in valueIndexes)
            {
                IDictionary<string, object?[]> generatedValueMap;

                using (LocalizationContext.SetCustom(new ClientLocalizationContext(@object.ClientContext)))
                {
                    generatedValueMap = valueReferenceResolver.ResolveDependentValueReferences(
                         propertyState.AttributeType.Name,
                         valueIndex,
                         false);
                }

                foreach (var depProp in propertyState.Dependencies)
                {
                    if ((depProp.Actions & PropertyDependencyActions.UpdateValue) != 0)
                    {
                        if (state.Properties.TryGetValue(depProp.Property, out var depPropertyState))
                        {
                            propertyHandler.UpdateDependentValues(depPropertyState, generatedValueMap!, valuesState.Usns[valueIndex]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a property's values wholesale, clean and with one USN; an empty list becomes
        /// one null slot, so at least one entry exists. Validation runs only for initialized
        /// properties.
        /// </summary>
        private void SetValues(string property, IValueConverter valueConverter, object?[] values, int usn)
        {
            PropertyValuesState propertyValues;

            if (values.Length == 0)
            {
                propertyValues = new PropertyValuesState(valueConverter, new object?[1], usn);
            }
            else
            {
                propertyValues = new PropertyValuesState(valueConverter, values, usn);
            }

            if (state.Properties.TryGetValue(property, out var propState))
            {
                propertyHandler.ValidateValues(propState, propertyValues);
            }

            state.Values[property] = propertyValues;
        }

        /// <summary>
        /// A property without stored values takes the values as given and reports all indexes;
        /// otherwise they are merged. Validation always follows, since merged indexes had their
        /// errors cleared.
        /// </summary>
        private IList<int> ApplyModification(
            PropertyState property,
            object?[] values,
            int[] usns,
            ApplyModificationOptions options)
        {
            var propName = property.AttributeType.Name;
            IList<int> modifiedIndexes;

            if (!state.Values.TryGetValue(propName, out var stateValues))
            {
                stateValues = new PropertyValuesState(
                    GetValueConvertor(property.AttributeType),
                    values,
                    usns,
                    null)
                {
                    Dirty = ((options & ApplyModificationOptions.ResetDirty) == 0)
                };

                state.Values.Add(propName, stateValues);

                modifiedIndexes = CreateAllIndexesArray(values.Length);
            }
            else
            {
                modifiedIndexes = stateValues.ApplyModifications(values, usns, options);
            }

            propertyHandler.ValidateValues(property, stateValues);

            return modifiedIndexes;
        }

        private PropertyState? GetPropertyState(string propName)
        {
            return state.Properties.GetValueOrDefault(propName);
        }

        /// <summary>
        /// Looks the name up in the schema; unknown names get the string converter.
        /// </summary>
        private IValueConverter GetValueConvertor(string property)
        {
            var attribute = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(property);

            return GetValueConvertor(attribute);
        }

        /// <summary>
        /// adm-O365AccountLastDirSyncTime gets its own converter, and binary blob syntaxes force
        /// blob storage creation.
        /// </summary>
        private IValueConverter GetValueConvertor(AttributeType? attribute)
        {
            if (attribute is null)
            {
                return DefaultValueConverter.GetFor(SyntaxType.String);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(
                attribute.Name,
                "adm-O365AccountLastDirSyncTime"))
            {
                return new O365LastSyncTimeValueConverter();
            }

            if (attribute.Syntax.Type.IsBinaryBlob())
            {
                return new BinaryBlobValueConverter(blobs.Value);
            }

            return DefaultValueConverter.GetFor(attribute.Syntax.Type);
        }

        /// <summary>
        /// For example length 3 gives [0, 1, 2]; length 1 reuses the shared single-index array.
        /// </summary>
        private static IList<int> CreateAllIndexesArray(int length)
        {
            if (length == 0)
            {
                return Array.Empty<int>();
            }

            if (length == 1)
            {
                return singleIndexArray;
            }

            var arr = new int[length];

            for (int i = 0; i < length; i++)
            {
                arr[i] = i;
            }

            return arr;
        }

        /// <summary>
        /// With ignoreImplicit, implicit properties count as absent.
        /// </summary>
        private bool HasProperty(string propName, bool ignoreImplicit)
        {
            if (!state.Properties.TryGetValue(propName, out var property))
            {
                return false;
            }

            if (ignoreImplicit && property.Implicit)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only raises the value, never lowers it.
        /// </summary>
        private void UpdateHighestUsn(int usn)
        {
            if (usn > state.HighestUsn)
            {
                state.HighestUsn = usn;
            }
        }

        private void UpdateHighestUsn(int[] usns)
        {
            foreach (var usn in usns)
            {
                UpdateHighestUsn(usn);
            }
        }
    }
}
