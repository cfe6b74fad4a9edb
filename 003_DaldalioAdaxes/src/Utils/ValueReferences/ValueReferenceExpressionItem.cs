using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a valid or invalid value reference.
    /// </summary>
    [JsonDerivedType(typeof(InvalidValueReferenceExpressionItem), "InvalidValueReferenceExpressionItem")]
    [JsonDerivedType(typeof(PlainStringValueReferenceExpressionItem), "PlainStringValueReferenceExpressionItem")]
    [JsonDerivedType(typeof(ValidValueReferenceExpressionItem), "ValidValueReferenceExpressionItem")]
    public abstract class ValueReferenceExpressionItem
    {
        /// <summary>
        /// Returns a boolean value that indicates whether this instance is a valid value reference.
        /// </summary>
        public abstract bool IsValid { get; }

        /// <summary>
        /// Returns a string that is returned when the expression is generated, or null if the expression is the value reference.
        /// </summary>
        public abstract string? PlainString { get; }

        /// <summary>
        /// Returns the value reference represented by this instance or null if PlainString is not null/empty.
        /// </summary>
        public abstract ValueReference? ValueReference { get; }
    }
}
