using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using System.Globalization;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="GridViewRowDataItem"/> type to JSON dictionaries and dictionaries to <see cref="GridViewRowDataItem"/> objects.
    /// </summary>
    public class GridViewRowDataItemScriptConverter : BaseScriptConverter
    {
        private static readonly Type[] supportedTypes = new Type[] { typeof(GridViewRowDataItem) };
        private const string fieldKey = "Key";
        private const string fieldParent = "Parent";
        private const string fieldValues = "Values";
        private const string fieldName = "Name";
        private const string fieldIcon = "Icon";
        private const string fieldType = "Type";

        /// <summary>
        /// Field names are expected to be in lower case already, because the script receives them
        /// lowercased and the row values are looked up by the same names.
        /// </summary>
        private ICollection<string> serializableFieldNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewRowDataItemScriptConverter"/> class.
        /// </summary>
        /// <param name="serializableFieldNames">The collection of field names which are allowed for serialization. 
        /// This names should be already converted to lowercase. They are compared ordinally ignoring case.</param>
        /// <exception cref="ArgumentNullException"><paramref name="serializableFieldNames"/> is null.</exception>
        public GridViewRowDataItemScriptConverter(ICollection<string> serializableFieldNames)
            : base()
        {
            if (serializableFieldNames == null)
            {
                throw new ArgumentNullException("serializableFieldNames");
            }

            // The collection is kept by reference, not copied, so later changes by the caller
            // affect what is serialized.
            this.serializableFieldNames = serializableFieldNames;
        }

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported by 
        /// the <see cref="GridViewRowDataItemScriptConverter.Deserialize"/> method and for serialization.
        /// </summary>
        /// <remarks>
        /// For <see cref="GridViewRowDataItemScriptConverter"/> this will be array with one <see cref="GridViewRowDataItem"/> type.
        /// </remarks>
        /// <value>Readonly. An object that implements the <see cref="IEnumerable"/> interface.
        /// </value>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        /// <summary>
        /// Deserializes the specified dictionary to an object of specified type.
        /// </summary>
        /// <param name="dictionary">The dictionary to deserialize.</param>
        /// <param name="type">The <see cref="GridViewRowDataItem"/> type.</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instance which is used for deserialization.</param>
        /// <returns>The deserialized object of type <see cref="GridViewRowDataItem"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="dictionary"/> is <b>null</b>-reference.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> is <b>null</b>-reference.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is <b>null</b>-reference.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="dictionary"/> doesn't have required values, - <see cref="Strings.ErrorNotEnoughData"/>.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="type"/> is not supported, - <see cref="Strings.ErrorTypeNotSupportedTemplate"/>.</exception>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // Only Key is required; the other fields may be missing because Serialize leaves out
            // the ones that are null.
            string key = DeserializeItem<string>(dictionary, fieldKey, true, serializer);
            string icon = DeserializeItem<string>(dictionary, fieldIcon, false, serializer);
            string name = DeserializeItem<string>(dictionary, fieldName, false, serializer);
            string parentDisplayName = DeserializeItem<string>(dictionary, fieldParent, false, serializer);
            string rowDataItemType = DeserializeItem<string>(dictionary, fieldType, false, serializer);

            GridViewRowDataItem rowDataItem = new GridViewRowDataItem(key, icon, name, parentDisplayName, rowDataItemType);
            Dictionary<string, object> values = DeserializeItem<Dictionary<string, object>>(dictionary, fieldValues, false, serializer);
            if (values != null)
            {
                foreach (KeyValuePair<string, object> value in values)
                {
                    // Values are added with Add, so a key that is already present in the row's
                    // collection makes the call throw.
                    rowDataItem.Values.Add(value.Key, value.Value);
                }
            }

            return rowDataItem;
        }

        /// <summary>
        /// Serializes the specified object of <see cref="GridViewRowDataItem"/> type to dictionary.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instace which represents the data scripting serialiser.</param>
        /// <returns>The dictionary with serialized object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is null.</exception>
        /// <exception cref="InvalidOperationException">Type of <paramref name="obj"/> is not supported, - <see cref="Strings.ErrorTypeNotSupportedTemplate"/>.</exception>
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

            // The conversion helper handles an object of the wrong type, so no separate type check
            // is made here.
            GridViewRowDataItem rowDataItem = ConvertObjectToSerialize<GridViewRowDataItem>(obj);
            Dictionary<string, object> objectDictionary = new Dictionary<string, object>();
            objectDictionary.Add(fieldKey, rowDataItem.Key);

            // With an empty field list no "Values" entry is written, and Deserialize then leaves
            // the row's values empty.
            if (serializableFieldNames.Count > 0)
            {
                Dictionary<string, object> values = new Dictionary<string, object>(serializableFieldNames.Count);
                foreach (string fieldName in serializableFieldNames)
                {
                    // A field that the row does not hold is left out, not written as null.
                    if (rowDataItem.Values.ContainsKey(fieldName))
                    {
                        // we convert objectSid/objectGuid values to readable string values
                        if (StringComparer.OrdinalIgnoreCase.Equals(fieldName, "objectSid") ||
                            StringComparer.OrdinalIgnoreCase.Equals(fieldName, "objectGuid"))
                        {
                            // The cast requires these two attributes to hold a byte array; a value
                            // of any other type throws InvalidCastException.
                            byte[] byteValue = (byte[])rowDataItem.Values[fieldName];
                            if (byteValue != null)
                            {
                                if (StringComparer.OrdinalIgnoreCase.Equals(fieldName, "objectSid"))
                                {
                                    Sid sid = new Sid(byteValue, 0);
                                    // The binary SID is turned into its text form so the script
                                    // can show it.
                                    values.Add(fieldName.ToLowerInvariant(), sid.ToString());
                                }
                                if (StringComparer.OrdinalIgnoreCase.Equals(fieldName, "objectGuid"))
                                {
                                    // The Guid constructor needs exactly 16 bytes; any other
                                    // length throws.
                                    Guid guid = new Guid(byteValue);
                                    // Format "B" gives the braced form, for example
                                    // {00000000-0000-0000-0000-000000000000}.
                                    values.Add(fieldName.ToLowerInvariant(), guid.ToString("B", CultureInfo.InvariantCulture));
                                }
                            }
                            else
                            {
                                // A null binary value is sent as an empty string, so the key is
                                // still present for the script.
                                values.Add(fieldName.ToLowerInvariant(), string.Empty);
                            }
                        }
                        else
                        {
                            // Other values are passed to the serializer unchanged.
                            values.Add(fieldName.ToLowerInvariant(), rowDataItem.Values[fieldName]);
                        }
                    }
                }
                objectDictionary.Add(fieldValues, values);
            }

            // Name is always written, even when null, unlike Icon, Parent and Type, which are left
            // out when null.
            objectDictionary.Add(fieldName, rowDataItem.Name);
            if (rowDataItem.Icon != null)
            {
                objectDictionary.Add(fieldIcon, rowDataItem.Icon);
            }
            if (rowDataItem.ParentDisplayName != null)
            {
                objectDictionary.Add(fieldParent, rowDataItem.ParentDisplayName);
            }
            if (rowDataItem.Type != null)
            {
                objectDictionary.Add(fieldType, rowDataItem.Type);
            }

            return objectDictionary;
        }
    }
}
