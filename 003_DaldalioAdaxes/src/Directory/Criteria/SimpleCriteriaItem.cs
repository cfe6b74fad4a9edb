/*
 * Represents one criteria condition: a property, a comparison operator that defaults to "eq", and
 * values joined by a logical operator. Every value entering the list passes through ValuesList,
 * which turns DateTimes into UTC and Guids and Sids into byte arrays. ToDto picks a syntax for
 * each value, preferring Timestamp for Int64 values of timestamp attributes, then a fixed
 * per-property map, then the value's own syntax. FromDto decodes with unknown syntax.
 * GetValuesSafe converts copies of the values to the property's schema syntax, except under the
 * empty, expired and relative-date operators. Fluent setters and static factories build items for
 * common cases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria
{
    [Serializable]
    public sealed class SimpleCriteriaItem : CriteriaItem, IAdmSimpleCriteriaItem
    {
        string property;
        /// <summary>
        /// The default makes an item built without an explicit operator an equality test.
        /// </summary>
        string @operator = "eq";
        LogicalOperator valueLogicalOperator;
        /// <summary>
        /// Readonly and self-normalizing; the Values property, the interface Value setter and
        /// AddValue all add through it.
        /// </summary>
        readonly ValuesList values = new ValuesList();

        public string Property
        {
            get { return property; }
            set { property = value; }
        }

        public string Operator
        {
            get { return @operator; }
            set { @operator = value; }
        }

        object[] IAdmSimpleCriteriaItem.Value
        {
            // Returns a new array on each read, so changes to it do not reach the item.
            get { return values.ToArray(); }
            set
            {
                // Setting replaces the whole list; null leaves it empty, and each element is
                // normalized on the way in.
                values.Clear();
                if (value != null)
                    values.AddRange(value);
            }
        }

        public LogicalOperator ValueLogicalOperator
        {
            get { return valueLogicalOperator; }
            set { valueLogicalOperator = value; }
        }

        /// <summary>
        /// Exposes the live list, so adds made through it, including the factories' collection
        /// initializers, are normalized too.
        /// </summary>
        public IList<object> Values
        {
            get { return values; }
        }

        public override CriteriaItemType ItemType
        {
            get { return CriteriaItemType.Simple; }
        }

        /// <summary>
        /// Values are re-added one by one. Reference values such as the byte arrays made from Guids
        /// are shared with the clone, not copied.
        /// </summary>
        public override CriteriaItem Clone()
        {
            SimpleCriteriaItem clone =
                new SimpleCriteriaItem()
                {
                    Property = property,
                    Operator = @operator,
                    ValueLogicalOperator = valueLogicalOperator
                };

            foreach (object value in values)
                clone.AddValue(value);

            return clone;
        }

        /// <summary>
        /// Double dispatch: the visitor's overload for simple items is chosen from this type.
        /// </summary>
        internal override void AcceptVisitor(CriteriaVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override CriteriaItemDtoBase ToDto()
        {
            // Stays null when there are no values, so the DTO carries null rather than an empty
            // array.
            DirectoryValueDto[] dtoValues = null;

            if (Values.Count > 0)
            {
                dtoValues = new DirectoryValueDto[Values.Count];
                for (int i = 0; i < Values.Count; ++i)
                {
                    // The value's own runtime syntax is the fallback when no property-specific
                    // choice applies or that choice throws.
                    SyntaxType syntaxType = Syntax.GetSyntaxForValue(Values[i], false).Type;

                    try
                    {
                        // An Int64 on a property listed in TimestampAttributes is sent as
                        // Timestamp rather than as a plain Int64.
                        if (syntaxType == SyntaxType.Int64 &&
                            AttributeNames.TimestampAttributes.Contains(Property))
                        {
                            dtoValues[i] = DirectoryPropertyValueConverter.ToDto(Values[i], SyntaxType.Timestamp);
                        }
                        else if (propertySyntaxMap.TryGetValue(Property, out var precalculatedSyntaxType))
                        {
                            // Mapped properties use a fixed syntax whatever the value's type. For
                            // example, a Guid added for objectGuid is stored as a byte array and
                            // is sent with Guid syntax here.
                            dtoValues[i] = DirectoryPropertyValueConverter.ToDto(Values[i], precalculatedSyntaxType);
                        }
                        else
                        {
                            dtoValues[i] = DirectoryPropertyValueConverter.ToDto(Values[i], syntaxType);
                        }
                    }
                    catch (Exception)
                    {
                        // If the chosen syntax rejects the value, the value's own syntax is
                        // retried; an exception from this second call propagates.
                        dtoValues[i] = DirectoryPropertyValueConverter.ToDto(Values[i], syntaxType);
                    }

                    // A binary blob result is replaced by the DTO that DirectoryValueDto.Create
                    // builds from the blob's raw data.
                    if (dtoValues[i].Type == DirectoryValueType.BinaryBlob && dtoValues[i].Value is BinaryBlobDto blob)
                        dtoValues[i] = DirectoryValueDto.Create(blob.Data);
                }
            }

            return new SimpleCriteriaItemDto
            {
                Property = Property,
                Operator = Operator,
                Values = dtoValues,
                ValueLogicalOperator = ValueLogicalOperator,
            };
        }

        public override void FromDto(CriteriaItemDtoBase dto)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            // A direct cast, so a DTO of any other type throws InvalidCastException.
            SimpleCriteriaItemDto simpleDto = (SimpleCriteriaItemDto)dto;
            Property = simpleDto.Property;
            Operator = simpleDto.Operator;
            ValueLogicalOperator = simpleDto.ValueLogicalOperator;

            // Old values are dropped first; a null or empty DTO value array leaves the list empty.
            Values.Clear();
            if (simpleDto.Values?.Length > 0)
            {
                // Values are decoded with unknown syntax and no property context, then normalized
                // by ValuesList on Add; the property-based syntax choice made in ToDto is not
                // applied here.
                foreach (DirectoryValueDto value in simpleDto.Values)
                    Values.Add(DirectoryPropertyValueConverter.FromDto(value, SyntaxType.Unknown, null));
            }
        }

        /// <summary>
        /// The fluent setters write the fields directly, like the properties, and return this so
        /// calls can be chained.
        /// </summary>
        public SimpleCriteriaItem SetProperty(string value)
        {
            property = value;
            return this;
        }

        public SimpleCriteriaItem SetComparisonOperator(string value)
        {
            @operator = value;
            return this;
        }

        public SimpleCriteriaItem SetValueLogicalOperator(LogicalOperator value)
        {
            valueLogicalOperator = value;
            return this;
        }

        public SimpleCriteriaItem AddValue(object valueToAdd)
        {
            values.Add(valueToAdd);
            return this;
        }

        public SimpleCriteriaItem AddValues(IEnumerable<object> valuesToAdd)
        {
            // The explicit object type argument selects the generic overload; without it, the call
            // would resolve back to this method and recurse. Unwrapping PSObject first lets a
            // wrapped Guid, Sid or DateTime reach PrepareValue as itself.
            return AddValues<object>(valuesToAdd.Select(value =>
            {
                if (value is PSObject psObject)
                    return psObject.BaseObject;

                return value;
            }));
        }


        /// <summary>
        /// Each element is boxed and added through ValuesList; null elements are kept as null
        /// values.
        /// </summary>
        public SimpleCriteriaItem AddValues<T>(IEnumerable<T> valuesToAdd)
        {
            if (valuesToAdd == null)
                throw new ArgumentNullException(nameof(valuesToAdd));

            foreach (T value in valuesToAdd)
                values.Add(value);

            return this;
        }

        /// <summary>
        /// Builds an equality item holding every given value joined by Or, e.g. property "cn" with
        /// values a and b. An empty sequence yields an item with no values.
        /// </summary>
        public static SimpleCriteriaItem CombineWithOr<T>(string property, IEnumerable<T> values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            SimpleCriteriaItem result = new SimpleCriteriaItem()
            {
                Property = property,
                Operator = "eq",
                ValueLogicalOperator = LogicalOperator.Or,
            };

            foreach (T value in values)
            {
                object valueToAdd = value;
                result.AddValue(valueToAdd);
            }

            return result;
        }
        
        /// <summary>
        /// Both factories below reject an empty property name and a null value, and store the value
        /// as the only one.
        /// </summary>
        public static SimpleCriteriaItem CreateEqual(string property, object value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));
            ExceptionHelper.ThrowIfNull(value, nameof(value));

            return new SimpleCriteriaItem()
            {
                Property = property,
                Operator = "eq",
                Values = { value }
            };
        }
        
        public static SimpleCriteriaItem CreateNotEqual(string property, object value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));
            ExceptionHelper.ThrowIfNull(value, nameof(value));

            return new SimpleCriteriaItem()
            {
                Property = property,
                Operator = "ne",
                Values = { value }
            };
        }
        
        /// <summary>
        /// The boolean is stored as the only value; under the "empty" operator, GetValuesSafe
        /// returns it unconverted.
        /// </summary>
        public static SimpleCriteriaItem CreateEmpty(string property, bool isEmpty)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));

            return new SimpleCriteriaItem()
            {
                Property = property,
                Operator = "empty",
                Values = { isEmpty }
            };
        }

        /// <summary>
        /// Maps a DN, GUID or SID path to an equality test on the matching attribute; any other
        /// path type throws ArgumentException.
        /// </summary>
        internal static SimpleCriteriaItem CreateFromPath(AdsPath path)
        {
            ExceptionHelper.ThrowIfNull(path, nameof(path));

            if (path.PathType == AdsPathType.DN)
            {
                return new SimpleCriteriaItem()
                {
                    Property = "distinguishedName",
                    Operator = "eq",
                    Values = { path.DN }
                };
            }

            if (path.PathType == AdsPathType.Guid)
            {
                return new SimpleCriteriaItem()
                {
                    Property = "objectGuid",
                    Operator = "eq",
                    Values = { path.Guid }
                };
            }

            if (path.PathType == AdsPathType.Sid)
            {
                return new SimpleCriteriaItem()
                {
                    Property = "objectSid",
                    Operator = "eq",
                    Values = { path.Sid.GetBinaryForm() }
                };
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Works on a copy, so the stored values are never changed by conversion. Operator names
        /// are matched case-insensitively.
        /// </summary>
        internal object[] GetValuesSafe(IAdmServiceContext context, bool areValueRefsAllowed)
        {
            object[] result = Values.ToArray();

            // Values for empty and expired, such as the boolean from CreateEmpty, are returned
            // unconverted.
            if (string.Equals(@operator, "empty", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(@operator, "expired", StringComparison.OrdinalIgnoreCase))
            {
                return result;
            }

            // The relative-date operators also return their values without schema conversion.
            if (string.Equals(@operator, "willOccurInLessThan", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(@operator, "willOccurInMoreThan", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(@operator, "willOccurIn", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(@operator, "occurredLessThan", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(@operator, "occurredMoreThan", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(@operator, "occurredAgo", StringComparison.OrdinalIgnoreCase))
            {
                return result;
            }

            // Without a known syntax (empty property, or a name unknown to both the schema and the
            // virtual properties), values come back as stored.
            Syntax syntax = GetPropertySyntax(context);
            if (syntax == null)
                return result;

            for (int index = 0; index < result.Length; ++index)
                result[index] = ConvertValue(result[index], syntax, areValueRefsAllowed);

            return result;
        }

        /// <summary>
        /// Returns default(T) both when there is not exactly one value and when the single value is
        /// not a T, so that result cannot be told apart from a real default value.
        /// </summary>
        internal T GetSingleValue<T>(IAdmServiceContext srvContext, bool areValueRefsAllowed)
        {
            object[] values = GetValuesSafe(srvContext, areValueRefsAllowed);
            if (values.Length != 1)
                return default(T);

            if (values[0] is T result)
                return result;

            return default(T);
        }

        /// <summary>
        /// Runs the same checks as GetSingleValue but reports failure. A null single value fails,
        /// because the is pattern never matches null.
        /// </summary>
        internal bool TryGetSingleValue<T>(IAdmServiceContext srvContext, bool areValueRefsAllowed, out T result)
        {
            object[] values = GetValuesSafe(srvContext, areValueRefsAllowed);
            if (values.Length != 1)
            {
                result = default(T);
                return false;
            }

            if (!(values[0] is T valueResult))
            {
                result = default(T);
                return false;
            }

            result = valueResult;
            return true;
        }

        /// <summary>
        /// Looks up a real schema attribute first, then a virtual criteria property, whose declared
        /// syntax is resolved through the schema.
        /// </summary>
        internal Syntax GetPropertySyntax(IAdmServiceContext context)
        {
            if (string.IsNullOrEmpty(property))
            {
                return null;
            }

            AttributeType attributeType = context.Schema.TryGetAttributeType(property);
            if (attributeType != null)
                return attributeType.Syntax;

            if (CriteriaSchema.TryGetVirtualProperty(property, out var virtualProperty))
                return context.Schema.GetSyntax(virtualProperty.Syntax);

            return null;
        }

        /// <summary>
        /// Strings get two special cases before general conversion: when references are allowed, a
        /// string containing value references stays text, and date-like syntaxes parse it as an
        /// invariant-culture date.
        /// </summary>
        private static object ConvertValue(object value, Syntax syntax, bool areValueRefsAllowed)
        {
            if (value is string stringValue)
            {
                if (areValueRefsAllowed && ValueReferenceExpression.ContainsValueReferences(stringValue))
                    return stringValue;
                else if (syntax.Type == SyntaxType.Timestamp || syntax.Type == SyntaxType.AccountExpires || syntax.Type.GetBaseSyntax() == SyntaxType.DateTime)
                {
                    // A string with no zone is taken as UTC, and one with an offset is shifted to
                    // UTC. On a failed parse, it falls through to FromAny.
                    if (DateTime.TryParse(stringValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var dateTime))
                        return dateTime;
                }
            }

            // A value the syntax cannot convert is returned unchanged instead of throwing.
            try
            {
                return syntax.FromAny(value, LocalizationContext.Current);
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// Normalizes values on every insert and replace, which covers Add, Insert and the indexer
        /// setter; removal is untouched.
        /// </summary>
        [Serializable]
        class ValuesList : System.Collections.ObjectModel.Collection<object>
        {
            protected override void InsertItem(int index, object item)
            {
                item = PrepareValue(item);
                base.InsertItem(index, item);
            }

            protected override void SetItem(int index, object item)
            {
                item = PrepareValue(item);
                base.SetItem(index, item);
            }

            /// <summary>
            /// Adds one value at a time through Add so each is normalized. The sequence must not be
            /// null; the Value setter checks for null before calling this.
            /// </summary>
            public void AddRange(IEnumerable<object> values)
            {
                foreach (object value in values)
                    Add(value);
            }

            static object PrepareValue(object value)
            {
                if (value is DateTime)
                {
                    DateTime dtValue = (DateTime)value;
                    // An unspecified DateTime is relabeled as UTC without shifting its clock
                    // value, while a local one is converted through the current localization
                    // context. UTC values pass unchanged.
                    if (dtValue.Kind == DateTimeKind.Unspecified)
                        dtValue = DateTime.SpecifyKind(dtValue, DateTimeKind.Utc);
                    else if (dtValue.Kind == DateTimeKind.Local)
                        dtValue = LocalizationContext.Current.ConverToUtcDateTime(dtValue);

                    return dtValue;
                }
                else if (value is Guid)
                {
                    Guid guidValue = (Guid)value;
                    // Guids and Sids are stored as byte arrays, so later code sees bytes rather
                    // than the original types.
                    return guidValue.ToByteArray();
                }
                else if (value is Sid)
                {
                    Sid sidValue = (Sid)value;
                    return sidValue.GetBinaryForm();
                }

                return value;
            }
        }
        
        /// <summary>
        /// Fixed syntaxes for properties whose values must be converted by property rather than by
        /// value type; keys match case-insensitively.
        /// </summary>
        static Dictionary<string, SyntaxType> propertySyntaxMap = new Dictionary<string, SyntaxType>(StringComparer.OrdinalIgnoreCase)
        {
            { "objectGuid", SyntaxType.Guid },
            { "logonHours", SyntaxType.LogonHours },
        };
    }
}
