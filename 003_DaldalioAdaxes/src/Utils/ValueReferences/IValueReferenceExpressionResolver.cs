namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a resolver of relationship value references.
    /// </summary>
    public interface IValueReferenceExpressionResolver
    {
        /// <summary>
        /// Builds a string representation of the supplied expression, according to its format and relationship modifiers.
        /// </summary>
        /// <param name="expression">Syntax tree of the expression.</param>
        /// <returns>A string representation of the expression with modifications and formats applied.</returns>
        string ResolveExpression(ValueReferenceExpression expression);
    }

    /// <summary>
    /// Represents transformation of a property value.
    /// </summary>
    public enum PropertyValueReferenceTransformation
    {
        /// <summary>
        /// Leaves the value unchanged.
        /// </summary>
        None,
        /// <summary>
        /// These members mirror TextCaseValueReferenceFormatterType but are a separate type, so
        /// values are not interchangeable without mapping.
        /// </summary>
        ToLowerCase,
        ToUpperCase
    }
}
