using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a single chunk in the <see cref="PropertyValueTemplate"/> 
    /// that either contains the plain string 
    /// or refers to a value of the directory object's property.
    /// </summary>
    public class PropertyValueTemplateChunk
    {
        private string plainString;
        private PropertyValueReference valueReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueTemplateChunk"/> class 
        /// which contains a plain string.
        /// </summary>
        /// <param name="plainString">String to be contained within the template.</param>
        public PropertyValueTemplateChunk(string plainString)
        {
            // A null string here would leave both fields null, and ToString would then fail on the
            // null reference.
            this.plainString = plainString;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueTemplateChunk"/> class 
        /// which contains the reference to a value of the directory object's property.
        /// </summary>
        /// <param name="valueReference">Reference to be contained within the template.</param>
        public PropertyValueTemplateChunk(PropertyValueReference valueReference)
        {
            this.valueReference = valueReference;
        }

        /// <summary>
        /// String representation of this chunk, suitable for composing a resulted string.
        /// </summary>
        /// <returns>Plain string or string representation of the value reference.</returns>
        public override string ToString()
        {
            // Plain string is checked first; a chunk built from an empty string still counts as
            // plain text.
            if (PlainString != null)
            {
                return PlainString;
            }
            else
            {
                return ValueReference.ToString();
            }
        }

        /// <summary>
        /// Gets the plain string contained within the chunk.
        /// </summary>
        /// <remarks>
        /// Only one (exactly one) of the properties - <see cref="PlainString"/> or <see cref="ValueReference"/>
        /// must be not <c>null</c>.
        /// </remarks>
        public string PlainString
        {
            get
            {
                return plainString;
            }
        }

        /// <summary>
        /// Gets the reference to a value of the directory object's property, contained within the chunk.
        /// </summary>
        /// <remarks>
        /// Only one (exactly one) of the properties - <see cref="PlainString"/> or <see cref="ValueReference"/>
        /// must be not <c>null</c>.
        /// </remarks>
        public PropertyValueReference ValueReference
        {
            get
            {
                return valueReference;
            }
        }
    }
}
