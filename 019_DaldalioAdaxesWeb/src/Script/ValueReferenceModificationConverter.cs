/*
 * Maps value-reference modifications to and from the name/value dictionaries that
 * JavaScriptSerializer uses for JSON. Serialize works out the concrete subclass, writes an integer
 * "Type" code from the nested enum, and then writes only that kind's fields. Deserialize reads the
 * same code back and rebuilds either a string modification (length and optional padding) or a
 * date/time modification (six offsets and an optional time of day). Both directions share the
 * field-name constants and the enum, so a change to one side must be matched on the other.
 */
#region using

using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Utils.ValueReferences;

#endregion

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>Asp.Net Ajax JavaScriptConverter for ValueReferenceModification class and inherited classes.</summary>
    public class ValueReferenceModificationConverter: BaseScriptConverter
    {
        #region Static fields and constants

        private static readonly Type[] supportedTypes = new[] { typeof(ValueReferenceModification) };

        /// <summary>
        /// Holds the integer code of the nested ValueReferenceModificationType, which tells the
        /// reader which other fields to expect.
        /// </summary>
        private const string fieldType = "Type";

        private const string fieldLength = "Length";

        private const string fieldPaddingChar = "PaddingChar";

        private const string fieldAddYears = "AddYears";

        private const string fieldAddMonths = "AddMonths";

        private const string fieldAddDays = "AddDays";

        private const string fieldAddHours = "AddHours";

        private const string fieldAddMinutes = "AddMinutes";

        private const string fieldAddSeconds = "AddSeconds";

        private const string fieldSetTimeHours = "SetTimeHours";

        private const string fieldSetTimeMinutes = "SetTimeMinutes";
        #endregion

        #region Properties

        /// <summary>Gets types supported by this converter.</summary>
        /// <returns>
        /// An <see cref="T:System.Collections.Generic.IEnumerable`1"/> of the <see cref="T:System.Type"/> that can be serialized and deserialized by the <see cref="T:System.Web.Script.Serialization.JavaScriptConverter"/> object.
        /// </returns>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }
        #endregion

        #region Methods

        /// <summary>Converts the specified dictionary to an object of the specified type.</summary>
        /// <returns>The converted object.</returns>
        /// <param name="dictionary">An <see cref="T:System.Collections.Generic.IDictionary`2"/> instance of property data stored as name/value pairs.</param>
        /// <param name="type">The type of the resulting object.</param>
        /// <param name="serializer">The <see cref="T:System.Web.Script.Serialization.JavaScriptSerializer"/> instance.</param>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // The code arrives as an int and is cast to the private enum; with StringModification
            // = 1 and DateTimeModification = 2, any other number, such as 0 or 3, falls through to
            // the default branch.
            var modificationType = (ValueReferenceModificationType)DeserializeItem<int>(dictionary, fieldType, true, serializer);
            switch (modificationType)
            {
                case ValueReferenceModificationType.StringModification:
                    {
                        // Length is read with the flag set to true, like Type, while PaddingChar
                        // is read as a nullable char with false, because Serialize writes it only
                        // when a padding character exists.
                        var length = DeserializeItem<int>(dictionary, fieldLength, true, serializer);
                        var paddingChar = DeserializeItem<char?>(dictionary, fieldPaddingChar, false, serializer);
                        return new StringValueReferenceModification(length, paddingChar);
                    }

                case ValueReferenceModificationType.DateTimeModification:
                    {
                        // All six offsets are read with the flag set to false, because Serialize
                        // drops any offset equal to zero.
                        var addYears = DeserializeItem<int>(dictionary, fieldAddYears, false, serializer);
                        var addMonths = DeserializeItem<int>(dictionary, fieldAddMonths, false, serializer);
                        var addDays = DeserializeItem<int>(dictionary, fieldAddDays, false, serializer);
                        var addHours = DeserializeItem<int>(dictionary, fieldAddHours, false, serializer);
                        var addMinutes = DeserializeItem<int>(dictionary, fieldAddMinutes, false, serializer);
                        var addSeconds = DeserializeItem<int>(dictionary, fieldAddSeconds, false, serializer);
                        // Only the hours key is tested; Serialize always writes hours and minutes
                        // together, so its presence marks an explicit time of day even when the
                        // hour is 0.
                        if (dictionary.ContainsKey(fieldSetTimeHours))
                        {
                            var setTimeHours = DeserializeItem<int>(dictionary, fieldSetTimeHours, false, serializer);
                            var setTimeMinutes = DeserializeItem<int>(dictionary, fieldSetTimeMinutes, false, serializer);
                            // The time of day is applied with a separate call after construction,
                            // because the constructor takes only the six offsets.
                            var modification = new DateTimeValueReferenceModification
                                (addYears, addMonths, addDays, addHours, addMinutes, addSeconds);
                            modification.SetTimeModification(setTimeHours, setTimeMinutes);
                            return modification;
                        }
                        return new DateTimeValueReferenceModification(addYears, addMonths, addDays, addHours, addMinutes, addSeconds);
                    }

                // Reached for a Type code that matches neither enum member.
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>Builds a dictionary of name/value pairs.</summary>
        /// <returns>An object that contains key/value pairs that represent the object’s data.</returns>
        /// <param name="serializer">The <see cref="T:System.Web.Script.Serialization.JavaScriptSerializer"/> instance.</param>
        /// <param name="obj">The object to serialize.</param>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // The helper from the base class returns the object as the base modification type; the
            // concrete kind is then found with the as checks below.
            var modification = ConvertObjectToSerialize<ValueReferenceModification>(obj);
            var result = new Dictionary<string, object>();

            var stringModification = modification as StringValueReferenceModification;
            if (stringModification != null)
            {
                // JavaScriptSerializer writes enum values as their numbers, so this becomes 1 in
                // the JSON and matches the int read in Deserialize.
                result.Add(fieldType, ValueReferenceModificationType.StringModification);
                result.Add(fieldLength, stringModification.Length);
                // A null padding character is left out instead of being written as null, and the
                // reader's false flag covers the missing key.
                if (stringModification.PaddingChar != null)
                {
                    result.Add(fieldPaddingChar, stringModification.PaddingChar.Value);
                }
                return result;
            }

            var dateTimeModification = modification as DateTimeValueReferenceModification;
            if (dateTimeModification != null)
            {
                result.Add(fieldType, ValueReferenceModificationType.DateTimeModification);
                // Each offset goes through AddInt32Property, so for example AddDays = 7 with every
                // other offset 0 produces only Type and AddDays.
                AddInt32Property(fieldAddYears, dateTimeModification.AddYears, result);
                AddInt32Property(fieldAddMonths, dateTimeModification.AddMonths, result);
                AddInt32Property(fieldAddDays, dateTimeModification.AddDays, result);
                AddInt32Property(fieldAddHours, dateTimeModification.AddHours, result);
                AddInt32Property(fieldAddMinutes, dateTimeModification.AddMinutes, result);
                AddInt32Property(fieldAddSeconds, dateTimeModification.AddSeconds, result);
                // Only the Hours and Minutes parts of SetTimeSpan are written; for 14:30:45 the
                // JSON gets 14 and 30, and the seconds are lost on the way back.
                if (dateTimeModification.SetTimeSpan != null)
                {
                    // These are added directly rather than through AddInt32Property, so a midnight
                    // setting still writes 0 and keeps the key that Deserialize checks for.
                    result.Add(fieldSetTimeHours, dateTimeModification.SetTimeSpan.Value.Hours);
                    result.Add(fieldSetTimeMinutes, dateTimeModification.SetTimeSpan.Value.Minutes);
                }
                return result;
            }

            // Reached for any other subclass of ValueReferenceModification, since only the two
            // kinds above have a Type code.
            throw new NotSupportedException();
        }

        private static void AddInt32Property(string propertyName, int propertyValue, Dictionary<string, object> result)
        {
            // A zero value adds nothing, which keeps the dictionary short; on the way back the
            // reads made with the false flag must stand in for the missing key.
            if (propertyValue == 0)
            {
                return;
            }

            result.Add(propertyName, propertyValue);
        }
        #endregion

        #region Nested types

        /// <summary>
        /// The numbers travel in the JSON, so renumbering or reordering these members changes what
        /// existing clients send and receive.
        /// </summary>
        private enum ValueReferenceModificationType
        {
            StringModification = 1,
            DateTimeModification
        }
        #endregion
    }
}
