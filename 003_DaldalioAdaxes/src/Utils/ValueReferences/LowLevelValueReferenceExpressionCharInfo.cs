using System;
using Daldalio.Adaxes.Interop.Adsi.ValueReferences;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents assigned during analysis of internals of the value reference char information.  
    /// Represents a condensed structure for optimized data retrieval.
    /// </summary>
    internal struct LowLevelValueReferenceExpressionCharInfo
    {
        /// <summary>
        /// The three fields are readonly and set only by the constructor, so an instance never
        /// changes after creation and can be used as a dictionary key.
        /// </summary>
        private readonly char _char;
        private readonly ValueReferenceChunkType chunkType;
        private readonly ValueReferenceParserState stateMachineState;

        /// <summary>
        /// Structure Constructor.
        /// </summary>
        /// <param name="charArg">   Value containing the char.</param>
        /// <param name="chunkType">  Value containing the chunk type.</param>
        /// <param name="stateMachineState"> Value containing the state machine state.</param>
        public LowLevelValueReferenceExpressionCharInfo(char charArg, ValueReferenceChunkType chunkType, ValueReferenceParserState stateMachineState)
        {
            this._char = charArg;
            this.chunkType = chunkType;
            this.stateMachineState = stateMachineState;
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

            // An exact type check is used because a struct cannot be derived from. A boxed value
            // of any other type is never equal.
            if (obj.GetType() != typeof(LowLevelValueReferenceExpressionCharInfo))
            {
                return false;
            }

            return Equals((LowLevelValueReferenceExpressionCharInfo)obj);
        }

        /// <summary>
        /// Computes a hash code value based on this instance properties.
        /// </summary>
        /// <returns>Returns the hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes with XOR, so equal instances always give equal hashes. Different fields can
            // cancel each other out, but that only causes collisions, never wrong equality.
            return -1747023867 ^ this._char.GetHashCode() ^ this.chunkType.GetHashCode() ^
                   this.stateMachineState.GetHashCode();
        }

        /// <summary>
        /// Gets char value.
        /// </summary>
        public char Char
        {
            get { return this._char; }
        }

        /// <summary>
        /// Gets the chunk type value.
        /// </summary>
        public ValueReferenceChunkType ChunkType
        {
            get { return this.chunkType; }
        }

        /// <summary>
        /// Gets the state machine state value.
        /// </summary>
        public ValueReferenceParserState StateMachineState
        {
            get { return this.stateMachineState; }
        }

        /// <summary>
        /// Compares the given structure with the current instance for equality.
        /// </summary>
        /// <param name="other">Structure to compare with.</param>
        /// <returns><see langword="true"/> if the structures are equal; otherwise <see langword="false"/>.</returns>
        public bool Equals(LowLevelValueReferenceExpressionCharInfo other)
        {
            // Equality requires all three fields to match. This is the same set of fields that
            // GetHashCode uses, and the two must stay in step.
            return other._char == this._char && other.chunkType == this.chunkType &&
                   other.stateMachineState == this.stateMachineState;
        }

        /// <summary>
        /// Checks equality of the structures.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns>Returns <see langword="true"/> if structures are equal, and otherwise <see langword="false"/>.</returns>
        public static bool operator ==(
            LowLevelValueReferenceExpressionCharInfo left,
            LowLevelValueReferenceExpressionCharInfo right)
        {
            // Because this is a value type, neither operand can be null, so no null check is
            // needed.
            return left.Equals(right);
        }

        /// <summary>
        /// Checks inequality of the structures.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="right">Right value.</param>
        /// <returns>Returns <see langword="true"/> if structures are not equal, and otherwise <see langword="false"/>.</returns>
        public static bool operator !=(
            LowLevelValueReferenceExpressionCharInfo left,
            LowLevelValueReferenceExpressionCharInfo right)
        {
            return !left.Equals(right);
        }
    }
}
