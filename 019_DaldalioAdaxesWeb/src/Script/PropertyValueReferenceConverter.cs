/*
 * Serializes a PropertyValueReference into a name-to-value dictionary for JavaScriptSerializer;
 * reading one back is not supported, and Deserialize always throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Script
{
    public class PropertyValueReferenceConverter : BaseScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (serializer == null)
                throw new ArgumentNullException("serializer");
            
            PropertyValueReference reference = ConvertObjectToSerialize<PropertyValueReference>(obj);


            Dictionary<string, object> repContainer = new Dictionary<string, object>(3);
            // The property name is lowercased with the invariant culture, while the original name
            // or alias is kept as given.
            repContainer.Add(fieldPropertyName, reference.PropertyName.ToLowerInvariant());
            repContainer.Add(fieldOriginalPropertyNameOrAlias, reference.OriginalPropertyNameOrAlias);
            // The Length and PaddingChar keys appear only when set. Example: Length 5 with no
            // padding char gives three entries: PropertyName, OriginalPropertyNameOrAlias and
            // Length.
            if (reference.Length.HasValue)
            {
                repContainer.Add(fieldLength, reference.Length);
            }
            if (reference.PaddingChar.HasValue)
            {
                repContainer.Add(fieldPaddingChar, reference.PaddingChar);
            }
            return repContainer;
        }

        /// <summary>
        /// This is the single type returned by SupportedTypes, which the serializer uses to route
        /// PropertyValueReference instances to this converter.
        /// </summary>
        private static readonly Type[] supportedTypes = new Type[] { typeof(PropertyValueReference) };

        private const string fieldPropertyName = "PropertyName";
        private const string fieldOriginalPropertyNameOrAlias = "OriginalPropertyNameOrAlias";
        private const string fieldLength = "Length";
        private const string fieldPaddingChar = "PaddingChar";
    }
}
