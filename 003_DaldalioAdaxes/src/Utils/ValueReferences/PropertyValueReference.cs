using System.Text;
using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a reference to a directory object's property value, 
    /// in which the reference is specified by property name (or alias) and additional options.
    /// </summary>
    /// <remarks>
    /// The referenced value may be considered as having string representation.
    /// 
    /// This class plugs into the general directory object string representation inside of the chunks.
    /// </remarks>
    public class PropertyValueReference
    {
        private string originalPropertyNameOrAlias;
        private string propertyName;
        /// <summary>
        /// Null means no length option was given, so the value is returned unchanged by
        /// NormalizeValue.
        /// </summary>
        private int? length;
        /// <summary>
        /// Padding is only meaningful together with a length, since ToString writes it only inside
        /// the length branch.
        /// </summary>
        private char? paddingChar;

        /// <summary>
        /// These two flags are not read or written by anything in this class; they exist for
        /// callers that walk chains of references.
        /// </summary>
        private bool isCyclical;
        private bool isBeingProcessed;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueReference"/> class.
        /// </summary>
        /// <param name="propertyName">The associated property name.</param>
        /// <param name="originalPropertyNameOrAlias">Property name or alias as it was specified within the string.</param>
        /// <param name="length">Reference length.</param>
        /// <param name="paddingChar">Padding character.</param>
        public PropertyValueReference(
            string propertyName, string originalPropertyNameOrAlias, int? length, char? paddingChar)
        {
            // Both names are required, while length and padding may be null independently.
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            if (originalPropertyNameOrAlias == null)
            {
                throw new ArgumentNullException("originalPropertyNameOrAlias");
            }

            this.propertyName = propertyName;
            this.originalPropertyNameOrAlias = originalPropertyNameOrAlias;
            this.length = length;
            this.paddingChar = paddingChar;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this value reference.
        /// </summary>
        public override string ToString()
        {
            StringBuilder resultBuilder = new StringBuilder();
            // The reference is rebuilt in template syntax from the name as originally written, not
            // from the resolved property name, so round-tripping keeps aliases.
            resultBuilder.Append(PropertyValueTemplateParser.ClosureSign);
            resultBuilder.Append(OriginalPropertyNameOrAlias);
            if (Length != null)
            {
                resultBuilder.Append(PropertyValueTemplateParser.DelimiterSign);
                resultBuilder.Append(Length.Value);

                // Padding is emitted only after a length, matching the grammar in which padding
                // cannot appear without a length.
                if (PaddingChar != null)
                {
                    resultBuilder.Append(PropertyValueTemplateParser.DelimiterSign);
                    resultBuilder.Append(PaddingChar.Value);
                }
            }
            resultBuilder.Append(PropertyValueTemplateParser.ClosureSign);
            return resultBuilder.ToString();
        }

        /// <summary>
        /// Gets name of the referenced property.
        /// </summary>
        /// <remarks>
        /// This property never contains alias.
        /// </remarks>
        public string PropertyName
        {
            get
            {
                return propertyName;
            }
        }

        /// <summary>
        /// Gets the name of the referenced property as it was specified within the string.
        /// </summary>
        public string OriginalPropertyNameOrAlias
        {
            get
            {
                return originalPropertyNameOrAlias;
            }
        }

        /// <summary>
        /// Desired length of the obtained value.
        /// </summary>
        /// <remarks>
        /// The value should be pruned or prolonged to match this length.
        /// </remarks>
        public int? Length
        {
            get
            {
                return length;
            }
        }

        /// <summary>
        /// Desired padding character.
        /// </summary>
        /// <remarks>
        /// If not <c>null</c>, this character should be used for appending/prepending 
        /// if, and only if, the value must be prolonged to match the <see cref="Length"/>
        /// </remarks>
        public char? PaddingChar
        {
            get
            {
                return paddingChar;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this reference is one of the cyclical references.
        /// </summary>
        public bool IsCyclical
        {
            get
            {
                return isCyclical;
            }
            set
            {
                isCyclical = value;
            }
        }        

        /// <summary>
        /// Gets or sets a value indicating whether this reference is being processed (i.e. in evaluation)
        /// during a current processing pass.
        /// </summary>
        public bool IsBeingProcessed
        {
            get
            {
                return isBeingProcessed;
            }
            set
            {
                isBeingProcessed = value;
            }
        }

        /// <summary>
        /// Normalizes the specified string value so it corresponds to options 
        /// specified for this property value reference.
        /// </summary>
        /// <param name="value">Value to normalize.</param>
        /// <returns>Normalized result.</returns>
        public string NormalizeValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (!length.HasValue)
            {
                return value;
            }

            // A longer value is cut to the length, for example "Johnson" with length 4 becomes
            // "John", whatever the padding option.
            if (length.Value < value.Length)
            {
                return value.Substring(0, length.Value);
            }
            else if (paddingChar != null)
            {
                return value.PadRight(length.Value, paddingChar.Value);
            }
            // Without a padding character a shorter value is returned as is, so the result can be
            // shorter than the length.
            return value;
        }
    }
}
