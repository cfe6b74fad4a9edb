using System;

using Daldalio.Adaxes.Interop.Adsi.ValueReferences;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents the value reference expression item. Represents a condensed structure for optimized data retrieval.  
    /// </summary>
    internal struct LowLevelValueReferenceExpressionItem
    {
        /// <summary>
        /// The item holds only an offset and length into the parsed expression, not the text
        /// itself. Start and length are only meaningful against the string that produced them.
        /// </summary>
        private readonly int startIndex;
        private readonly int length;
        private readonly bool isValueReference;
        private readonly bool isValid;

        /// <summary>
        /// Structure Constructor.
        /// </summary>
        /// <param name="startIndex">  Value containing the start index.</param>
        /// <param name="length">Value containing the length.</param>
        /// <param name="isValueReference">  Value containing the bool flag indicating if the item is value reference.</param>
        /// <param name="isValid"> Value containing the bool flag indicating if the item is valid.</param>
        public LowLevelValueReferenceExpressionItem(int startIndex, int length, bool isValueReference, bool isValid)
        {
            this.startIndex = startIndex;
            this.length = length;
            this.isValueReference = isValueReference;
            this.isValid = isValid;
        }

        /// <summary>
        /// Returns a value indicating if the specified object equals to this instance.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns><see langword="true"/> if the structures are equal; otherwise <see langword="false"/>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != typeof(LowLevelValueReferenceExpressionItem))
            {
                return false;
            }

            return Equals((LowLevelValueReferenceExpressionItem)obj);
        }

        /// <summary>
        /// Computes a hash code value based on this instance properties.
        /// </summary>
        /// <returns>Returns the hash code.</returns>
        public override int GetHashCode()
        {
            // The start index and length are XORed in directly. For example, start 2 with length 3
            // gives the same term as start 3 with length 2, so such items collide but are still
            // told apart by Equals.
            return -1866312260 ^ this.startIndex ^ this.length ^ this.isValueReference.GetHashCode() ^
                   this.isValid.GetHashCode();
        }

        /// <summary>
        /// Gets the start index value.
        /// </summary>
        public int StartIndex
        {
            get { return this.startIndex; }
        }

        /// <summary>
        /// Gets the length value.
        /// </summary>
        public int Length
        {
            get { return this.length; }
        }

        /// <summary>
        /// Gets a value indicating if the item is value reference.
        /// </summary>
        public bool IsValueReference
        {
            get { return this.isValueReference; }
        }

        /// <summary>
        /// Gets a bool flag indicating if the item is valid.
        /// </summary>
        public bool IsValid
        {
            get { return this.isValid; }
        }

        /// <summary>
        /// Compares the given structure with the current instance for equality.
        /// </summary>
        /// <param name="other">Structure to compare with.</param>
        /// <returns><see langword="true"/> if the structures are equal; otherwise <see langword="false"/>.</returns>
        public bool Equals(LowLevelValueReferenceExpressionItem other)
        {
            // All four fields must match. If a field is added here, it must also be added to
            // GetHashCode.
            return other.startIndex == this.startIndex && other.length == this.length && other.isValueReference.Equals(
                       this.isValueReference) && other.isValid.Equals(this.isValid);
        }

        /// <summary>
        /// Checks equality of the structures.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns>Returns <see langword="true"/> if structures are equal, and otherwise <see langword="false"/>.</returns>
        public static bool operator ==(
            LowLevelValueReferenceExpressionItem left,
            LowLevelValueReferenceExpressionItem right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Checks inequality of the structures.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns>Returns <see langword="true"/> if structures are not equal, and otherwise <see langword="false"/>.</returns>
        public static bool operator !=(
            LowLevelValueReferenceExpressionItem left,
            LowLevelValueReferenceExpressionItem right)
        {
            return !left.Equals(right);
        }
    }
}
