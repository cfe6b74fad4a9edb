using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="PropertyInfo"/> type to JSON dictionaries.
    /// </summary>
    public class PropertyInfoConverter : BaseScriptConverter
    {
        private static readonly Type[] supportedTypes = new Type[] { typeof(PropertyInfo) };
        private const string fieldName = "Name";
        private const string fieldEditable = "Editable";
        private const string fieldRequired = "Required";
        private const string fieldDefaultValue = "DefaultValue";
        private const string fieldGeneratingMode = "GeneratingMode";
        private const string fieldIsModified = "IsModified";
        private const string fieldHint = "Hint";
        private const string fieldPropertyInfoMode = "PropertyInfoMode";

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported.
        /// </summary>
        /// <remarks>
        /// For <see cref="PropertyInfoConverter"/> this will be array with one <see cref="PropertyInfo"/> type.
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
        /// <param name="dictionary">This operation isn't supported. <see cref="NotSupportedException"/>will be thrown.</param>
        /// <param name="type">This operation isn't supported. <see cref="NotSupportedException"/>will be thrown.</param>
        /// <param name="serializer">This operation isn't supported. <see cref="NotSupportedException"/>will be thrown.</param>
        /// <returns>This operation isn't supported. <see cref="NotSupportedException"/>will be thrown. It will never return a result.</returns>
        /// <exception cref="NotSupportedException">This operation is always unsupported. It will always throw an exception.</exception>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            // Property settings only travel to the script; any attempt to read one back from JSON
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serializes the specified object of <see cref="PropertyInfo"/> type to dictionary.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instace which represents the data scripting serialiser.</param>
        /// <returns>The dictionary with serialized object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is null.</exception>
        /// <exception cref="NotSupportedException">Type of <paramref name="obj"/> is not supported, - <see cref="Strings.ErrorTypeNotSupportedTemplate"/>.</exception>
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

            // Throws when obj is not a PropertyInfo; the exception type comes from the helper.
            PropertyInfo info = ConvertObjectToSerialize<PropertyInfo>(obj);

            Dictionary<string, object> result = new Dictionary<string, object>();

            // Name, Editable and Required are always present; the remaining keys appear only when
            // they carry a value, so the script must treat a missing key as the default.
            result.Add(fieldName, info.Name);
            result.Add(fieldEditable, info.Editable);
            result.Add(fieldRequired, info.Required);

            // Without pattern information only the three base fields and IsModified are written.
            if (info.PropertyPatternItemInfo != null)
            {
                if (!string.IsNullOrEmpty(info.PropertyPatternItemInfo.Hint))
                {
                    result.Add(fieldHint, info.PropertyPatternItemInfo.Hint);
                }

                // The None mode is left out, so a missing PropertyInfoMode means None.
                if (info.PropertyPatternItemInfo.PropertyInfoMode != ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE)
                {
                    result.Add(fieldPropertyInfoMode, info.PropertyPatternItemInfo.PropertyInfoMode);
                }

                if (info.PropertyPatternItemInfo.DefaultValueInfo != null)
                {
                    // The default value is written even when it is null, as long as the default
                    // value info exists.
                    result.Add(fieldDefaultValue, info.PropertyPatternItemInfo.DefaultValueInfo.ParsedDefaultValue);

                    PropertyPatternGenerateDefaultValueMode generatingMode = info.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode;
                    // A generating mode of None is left out, so a missing GeneratingMode means
                    // None.
                    if (generatingMode != PropertyPatternGenerateDefaultValueMode.Normal)
                    {
                        result.Add(fieldGeneratingMode, generatingMode);
                    }
                }
            }

            if (info.IsModified)
            {
                // Written only when true; a missing entry means the property is unmodified.
                result.Add(fieldIsModified, info.IsModified);
            }

            return result;
        }
    }
}
