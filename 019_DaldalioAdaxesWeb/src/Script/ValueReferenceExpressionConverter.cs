#region using

using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Utils.ValueReferences;

#endregion

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>Asp.Net Ajax JavaScriptConverter for ValueReferenceExpression class.</summary>
    public class ValueReferenceExpressionConverter: BaseScriptConverter
    {
        #region Static fields and constants

        /// <summary>
        /// Only the exact ValueReferenceExpression type is listed for the serializer.
        /// </summary>
        private static readonly Type[] supportedTypes = new[] { typeof(ValueReferenceExpression) };

        private const string fieldItems = "Items";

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

            // The items array is required, so a missing field fails here rather than producing an
            // empty expression.
            var deserializedItems = DeserializeItem<object[]>(dictionary, fieldItems, true, serializer);
            var exprItems = new List<ValueReferenceExpressionItem>(deserializedItems.Length);

            foreach (var item in deserializedItems)
            {
                ValueReferenceExpressionItem exprItem;
                // A JSON string becomes a plain-text item; any other value is treated as a value
                // reference object.
                var str = item as string;

                if (str != null)
                {
                    exprItem = new PlainStringValueReferenceExpressionItem(str);
                }
                else
                {
                    // Non-string items are handed back to the serializer, so a registered
                    // ValueReference converter decides their shape and failures.
                    var vr = serializer.ConvertToType<ValueReference>(item);
                    exprItem = new ValidValueReferenceExpressionItem(vr);
                }
                exprItems.Add(exprItem);
            }

            return new ValueReferenceExpression(exprItems);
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

            var expr = ConvertObjectToSerialize<ValueReferenceExpression>(obj);

            var items = new List<object>(expr.Items.Count);
            foreach (var item in expr.Items)
            {
                // Invalid items are dropped, so a round trip through Serialize and Deserialize can
                // return fewer items than the original expression.
                if (!item.IsValid)
                {
                    continue;
                }

                // An item with an empty plain string is written as its value reference, so an
                // empty text item cannot survive serialization.
                if (!string.IsNullOrEmpty(item.PlainString))
                {
                    items.Add(item.PlainString);
                }
                else
                {
                    items.Add(item.ValueReference);
                }
            }

            // The output shape, a single "Items" list of strings and objects, is exactly what
            // Deserialize reads back.
            return new Dictionary<string, object> { { fieldItems, items } };
        }
        #endregion
    }
}
