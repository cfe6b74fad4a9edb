using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="ValueReference"/> type to JSON dictionaries and dictionaries to <see cref="ValueReference"/> objects.
    /// </summary>
    public class ValueReferenceConverter : BaseScriptConverter
    {
        private static readonly Type[] supportedTypes = new Type[] { typeof(ValueReference) };
        private const string fieldPropertyNameOrAlias = "PropertyNameOrAlias";
        private const string fieldResolvedPropertyName = "ResolvedPropertyName";
        private const string fieldFormatting = "Formatting";
        private const string fieldModification = "Modification";
        private const string fieldType = "Type";
        private const string fieldFormattingType = "FormattingType";

        /// <summary>
        /// Tags the formatting subclass in the JSON; StringFormatting is the only kind read or
        /// written.
        /// </summary>
        private enum ValueReferenceFormattingType
        {
            StringFormatting
        }

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported by 
        /// the <see cref="ValueReferenceConverter.Deserialize"/> method and for serialization.
        /// </summary>
        /// <remarks>
        /// For <see cref="ValueReferenceConverter"/> this will be array with one <see cref="ValueReference"/> type.
        /// </remarks>
        /// <value>Readonly. An object that implements the <see cref="IEnumerable"/> interface with <see cref="Type"/> objects.
        /// </value>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        /// <summary>
        /// Deserializes the specified dictionary to an object of specified type.
        /// </summary>
        /// <param name="dictionary">The dictionary to deserialize.</param>
        /// <param name="type">The <see cref="ValueReference"/> type.</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instance which is used for deserialization.</param>
        /// <returns>The deserialized object of type <see cref="ValueReference"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="dictionary"/> is <b>null</b>-reference.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is <b>null</b>-reference.</exception>
        /// <exception cref="InvalidOperationException">Type of value reference formatting is not supported.</exception>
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

            string name = DeserializeItem<string>(dictionary, fieldPropertyNameOrAlias, true, serializer);
            // ResolvedPropertyName is required; Serialize sends it lowercased, so the value read
            // back is in lower case.
            string resolved = DeserializeItem<string>(dictionary, fieldResolvedPropertyName, true, serializer);
            // A missing Modification gives the enum's default value, not null.
            ValueReferenceModification modification = DeserializeItem<ValueReferenceModification>(dictionary, fieldModification, false, serializer);

            Dictionary<string, object> formattingDictionary = DeserializeItem<Dictionary<string, object>>(dictionary, fieldFormatting, false, serializer);

            // Formatting stays null when the script sent none, which is the same case Serialize
            // uses to leave the key out.
            ValueReferenceFormatting formatting = null;
            if (formattingDictionary != null)
            {
                formatting = DeserializeFormatting(formattingDictionary, serializer);
            }

            return new ValueReference(name, resolved, formatting, modification);
        }

        /// <summary>
        /// Serializes the specified object of <see cref="ValueReference"/> type to dictionary.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instace which represents the data scripting serialiser.</param>
        /// <returns>The dictionary with serialized object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is null.</exception>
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

            ValueReference reference = ConvertObjectToSerialize<ValueReference>(obj);
            Dictionary<string, object> objectDictionary = new Dictionary<string, object>();
            objectDictionary.Add(fieldPropertyNameOrAlias, reference.PropertyNameOrAlias);
            // Throws NullReferenceException when ResolvedPropertyName is null.
            objectDictionary.Add(fieldResolvedPropertyName, reference.ResolvedPropertyName.ToLowerInvariant());

            if (reference.Formatting != null)
            {
                Dictionary<string, object> formattingDictionary = SerializeFormatting(reference.Formatting);
                objectDictionary.Add(fieldFormatting, formattingDictionary);
            }

            // The null test compiles for an enum only as a comparison that is always true, so
            // Modification is written in every case.
            if (reference.Modification != null)
            {
                objectDictionary.Add(fieldModification, reference.Modification);
            }

            return objectDictionary;
        }

        private static Dictionary<string, object> SerializeFormatting(ValueReferenceFormatting formatting)
        {
            StringValueReferenceFormatting stringFormatting = formatting as StringValueReferenceFormatting;
            if (stringFormatting != null)
            {
                // The dictionary is given a capacity of 2 because it holds exactly the Type and
                // FormattingType keys that DeserializeFormatting requires.
                return new Dictionary<string, object>(2) { 
                    { fieldType, ValueReferenceFormattingType.StringFormatting }, 
                    { fieldFormattingType, stringFormatting.FormattingType }
                };
            }
            else
            {
                // Any formatting that is not string formatting cannot be written, so the whole
                // serialization fails.
                throw new InvalidOperationException("formatting");
            }
        }

        private static ValueReferenceFormatting DeserializeFormatting(Dictionary<string, object> dictionary, JavaScriptSerializer serializer)
        {
            // The formatting Type is required; a missing key or an unknown value throws.
            ValueReferenceFormattingType formattingType = DeserializeItem<ValueReferenceFormattingType>(dictionary, fieldType, true, serializer);
            switch (formattingType)
            {
                case ValueReferenceFormattingType.StringFormatting:
                    {
                        StringValueReferenceFormattingType stringFormattingType = DeserializeItem<StringValueReferenceFormattingType>(dictionary, fieldFormattingType, true, serializer);
                        switch (stringFormattingType)
                        {
                            case StringValueReferenceFormattingType.ToLowerFormatting:
                                // Returns the shared static instances rather than new objects, so
                                // formatting that comes back from JSON is the same instance as the
                                // predefined value.
                                return StringValueReferenceFormatting.ToLowerFormatting;
                            case StringValueReferenceFormattingType.ToUpperFormatting:
                                return StringValueReferenceFormatting.ToUpperFormatting;
                            default:
                                throw new InvalidOperationException();
                        }
                    }
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
