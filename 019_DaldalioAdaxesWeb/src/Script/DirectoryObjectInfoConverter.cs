using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="DirectoryObjectInfo"/> type to JSON dictionaries and dictionaries to <see cref="DirectoryObjectInfo"/> objects.
    /// </summary>
    public class DirectoryObjectInfoConverter : BaseScriptConverter
    {
        /// <summary>
        /// Copied from the constructor argument, so later changes to the caller's collection do not
        /// affect which properties are written; names can still be added through
        /// PropertiesToSerialize.
        /// </summary>
        private readonly List<string> propertiesToSerialize = new List<string>();

        private static readonly Type[] supportedTypes = new Type[] { typeof(DirectoryObjectInfo) };
        private const string fieldName = "Name";
        private const string fieldPath = "Path";
        private const string fieldType = "Type";
        private const string fieldIcons = "Icons";
        private const string fieldDisabled = "Disabled";
        private const string fieldProperties = "Properties";

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectInfoConverter"/> class.
        /// </summary>
        public DirectoryObjectInfoConverter()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectInfoConverter"/> class
        /// with specified properties to serialize collection.
        /// </summary>
        /// <param name="propertiesToSerialize">Collection of properties whose values are included into the serialized dictionary.</param>
        public DirectoryObjectInfoConverter(ICollection<string> propertiesToSerialize)
            : base()
        {
            // A null collection leaves the list empty, and then Serialize writes no "Properties"
            // entry at all.
            if (propertiesToSerialize != null)
            {
                this.propertiesToSerialize.AddRange(propertiesToSerialize);
            }
        }

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported by 
        /// the <see cref="DirectoryObjectInfoConverter.Deserialize"/> method and for serialization.
        /// </summary>
        /// <remarks>
        /// For <see cref="DirectoryObjectInfoConverter"/> this will be array with one <see cref="DirectoryObjectInfo"/> type.
        /// </remarks>
        /// <value>Readonly. An object that implements the <see cref="IEnumerable"/> interface.
        /// </value>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        /// <summary>
        /// Gets the properties whose values are included into the serialized dictionary.
        /// </summary>
        /// <value>The collection of properties for which values should be serialized.</value>
        public ICollection<string> PropertiesToSerialize
        {
            get { return propertiesToSerialize; }
        }

        /// <summary>
        /// Deserializes the specified dictionary to an object of specified type.
        /// </summary>
        /// <param name="dictionary">The dictionary to deserialize.</param>
        /// <param name="type">The <see cref="DirectoryObjectInfo"/> type.</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instance which is used for deserialization.</param>
        /// <returns>The deserialized object of type <see cref="DirectoryObjectInfo"/>.</returns>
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

            // Only the exact DirectoryObjectInfo type is accepted; a derived type is rejected even
            // though it would be assignable.
            if (type != typeof(DirectoryObjectInfo))
            {
                string message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeNotSupportedTemplate, type.FullName);
                throw new InvalidOperationException(message);
            }

            // Path and Type are required; the boolean true makes DeserializeItem treat a missing
            // entry as not enough data.
            string path = DeserializeItem<string>(dictionary, fieldPath, true, serializer);
            string objectType = DeserializeItem<string>(dictionary, fieldType, true, serializer);
            // Disabled is optional, because Serialize writes it only when it is true; a missing
            // entry is read as false.
            bool disabled = DeserializeItem<bool>(dictionary, fieldDisabled, false, serializer);

            DirectoryObjectInfo toReturn = new DirectoryObjectInfo(new AdsPath(path), objectType, disabled);
            // Only the properties whose values arrive as collections are copied; a scalar value
            // sent by the script is dropped, not wrapped.
            Dictionary<string, object> properties = DeserializeItem<Dictionary<string, object>>(dictionary, fieldProperties, false, serializer);
            if (properties != null)
            {
                ICollection values;
                foreach (KeyValuePair<string, object> property in properties)
                {
                    values = property.Value as ICollection;
                    if (values != null)
                    {
                        // Each value is copied into a new ArrayList, so the object does not share
                        // the list the serializer produced.
                        toReturn[property.Key] = new ArrayList(values);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Serializes the specified object of <see cref="DirectoryObjectInfo"/> type to dictionary.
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

            DirectoryObjectInfo directoryObject = obj as DirectoryObjectInfo;
            if (directoryObject == null)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeNotSupportedTemplate, obj.GetType().FullName);
                throw new InvalidOperationException(message);
            }
            Dictionary<string, object> objectDictionary = new Dictionary<string, object>();
            // Name is written but Deserialize never reads it back, so it travels to the script
            // only and comes back unused.
            objectDictionary.Add(fieldName, directoryObject.Name);
            objectDictionary.Add(fieldPath, directoryObject.Path.ToString());
            objectDictionary.Add(fieldType, directoryObject.ObjectType);
            objectDictionary.Add(fieldIcons, directoryObject.Icons);

            // Disabled is omitted when false to keep the output small; the reader relies on the
            // missing entry meaning false.
            if (directoryObject.Disabled)
            {
                objectDictionary.Add(fieldDisabled, directoryObject.Disabled);
            }

            if (PropertiesToSerialize.Count > 0)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                object toAdd;
                foreach (string name in PropertiesToSerialize)
                {
                    // Properties with a null value are skipped, so the script sees no key for them
                    // rather than a null.
                    toAdd = directoryObject[name];
                    if (toAdd != null)
                    {
                        // Keys are lowercased with the invariant culture, so "displayName" is
                        // written as "displayname"; the script must look them up in lower case.
                        // Two names that differ only in case write to the same key, and the later
                        // one wins.
                        dictionary[name.ToLowerInvariant()] = toAdd;
                    }
                }
                // Written even when every value was null, in which case the script receives an
                // empty object.
                objectDictionary.Add(fieldProperties, dictionary);
            }

            return objectDictionary;
        }
    }
}
