using System.Collections.Generic;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a template for a string that can contain references 
    /// to values of individual directory objects' properties.
    /// </summary>
    /// <remarks>
    /// This template can be obtained with <see cref="PropertyValueTemplateParser.Parse"/> method
    /// and used for as many objects as necessary.
    /// </remarks>
    public class PropertyValueTemplate
    {
        /// <summary>
        /// Chunk order is the template order; ToString concatenates the chunks in list order.
        /// </summary>
        private List<PropertyValueTemplateChunk> chunks;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueTemplate"/> class.
        /// </summary>
        public PropertyValueTemplate()
        {
            this.chunks = new List<PropertyValueTemplateChunk>();
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this value reference.
        /// </summary>
        public override string ToString()
        {
            StringBuilder resultBuilder = new StringBuilder();
            // Value references render as their placeholder syntax here, not as resolved values, so
            // this reproduces a template string rather than expanded text.
            foreach (PropertyValueTemplateChunk chunk in chunks)
            {
                resultBuilder.Append(chunk);
            }
            return resultBuilder.ToString();
        }

        /// <summary>
        /// Gets the chunks of the template.
        /// </summary>
        /// <remarks>
        /// An individual chunk may contain either a plain string or
        /// a reference to a value of the directory object's property.
        /// Concatentating all the chunks in a specific order should yield
        /// the string represented by this template.
        /// </remarks>
        public IList<PropertyValueTemplateChunk> Chunks
        {
            get
            {
                // The live list is returned, so callers such as the parser can add chunks
                // directly.
                return chunks;
            }
        }

        /// <summary>
        /// Checks if the template contains any chunk reffering to directory property value.
        /// </summary>
        /// <returns><c>true</c> if the template contains at least one propety references; <c>false</c> otherwise.</returns>
        public bool ContainsValueReferences()
        {
            foreach (PropertyValueTemplateChunk chunk in Chunks)
            {
                // Plain-text chunks have a null reference, so any non-null reference means at
                // least one placeholder exists.
                if (chunk.ValueReference != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
