using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="PageRange"/> type to JSON dictionaries and dictionaries to <see cref="PageRange"/> objects.
    /// </summary>
    public class PageRangeConverter : BaseScriptConverter
    {
        private static readonly Type[] supportedTypes = new Type[] { typeof(PageRange) };
        private const string fieldFirstPageIndex = "FirstPageIndex";
        private const string fieldLastPageIndex = "LastPageIndex";

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported by the <see cref="PageRangeConverter.Deserialize"/> method.
        /// </summary>
        /// <remarks>
        /// For <see cref="PageRangeConverter"/> this will be array with one <see cref="PageRange"/> type.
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
        /// <param name="type">The <see cref="PageRange"/> type.</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instance which is used for deserialization.</param>
        /// <returns>The deserialized object of type <see cref="PageRange"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="dictionary"/> is <b>null</b>-reference.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is <b>null</b>-reference.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="dictionary"/> doesn't have required values, - <see cref="Strings.ErrorNotEnoughData"/>.</exception>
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

            // Both indexes are required; the serializer turns the JSON numbers into int, and
            // nothing here checks that the first index is not greater than the last.
            int firstPageIndex = DeserializeItem<int>(dictionary, fieldFirstPageIndex, true, serializer);
            int lastPageIndex = DeserializeItem<int>(dictionary, fieldLastPageIndex, true, serializer);

            // A range sent back by the script is rebuilt with the same two values that Serialize
            // wrote.
            return new PageRange(firstPageIndex, lastPageIndex);
        }

        /// <summary>
        /// Serializes the specified object of <see cref="PageRange"/> type to a dictionary.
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

            PageRange pageRange = ConvertObjectToSerialize<PageRange>(obj);

            // Both indexes are always written, so the round trip through Deserialize's two
            // required fields succeeds.
            Dictionary<string, object> resultDictionary = new Dictionary<string, object>() 
            { 
                { fieldFirstPageIndex, pageRange.FirstPageIndex }, 
                { fieldLastPageIndex, pageRange.LastPageIndex }
            };

            return resultDictionary;
        }
    }
}
