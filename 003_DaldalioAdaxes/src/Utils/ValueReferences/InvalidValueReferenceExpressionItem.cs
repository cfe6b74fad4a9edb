using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Contains an invalid value reference - it is not a valid value reference.
    /// This item does not hold or create a usable <see cref="ValueReference"/> object.
    /// </summary>
    public class InvalidValueReferenceExpressionItem : ValueReferenceExpressionItem
    {
        /// <summary>
        /// The exact source text is kept, so a broken reference can be written back unchanged.
        /// </summary>
        private readonly string invalidValueReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidValueReferenceExpressionItem"/> class.
        /// </summary>
        /// <param name="invalidValueReference">The text of the invalid value reference.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="invalidValueReference"/> is null.
        /// </exception>
        public InvalidValueReferenceExpressionItem(string invalidValueReference)
        {
            if (invalidValueReference == null)
            {
                throw new ArgumentNullException("invalidValueReference");
            }
            this.invalidValueReference = invalidValueReference;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Rendering gives back the original text, so broken references stay as plain text in
            // the output.
            return this.invalidValueReference;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is valid; otherwise, <see langword="false" />.
        /// </value>
        public override bool IsValid
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the plain string.
        /// </summary>
        /// <value>
        /// The plain string.
        /// </value>
        public override string PlainString
        {
            // Null here means the item is not a plain-text segment, even though ToString returns
            // text.
            get { return null; }
        }

        /// <summary>
        /// Gets the value reference.
        /// </summary>
        /// <value>
        /// The value reference.
        /// </value>
        public override ValueReference ValueReference
        {
            get { return null; }
        }
    }
}
