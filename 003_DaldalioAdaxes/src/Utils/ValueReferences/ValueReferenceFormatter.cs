namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// A base class for all formatter classes used to format a property value in a value reference.
    /// </summary>
    public abstract class ValueReferenceFormatter
    {
        /// <summary>
        /// Returns the execution order of this formatter.
        /// </summary>
        /// <remarks>Do not return ValueReferenceFormatterOrder.FormatValue to make sure that this formatter will be called after format formatters.</remarks>
        public abstract ValueReferenceFormatterOrder Order { get; }

        /// <summary>
        /// Invoked when generators are invoked.
        /// </summary>
        /// <param name="propertyName">A property name.</param>
        /// <param name="propertyValue">A property value for the given property.</param>
        /// <param name="context">Value reference resolver context.</param>
        /// <returns>A result of formatting of the given property value.</returns>
        public abstract string? FormatValue(string propertyName, object? propertyValue, ResolveValueReferenceContext context);

        /// <summary>
        /// Converts the given value to a string using provided property value type detector and value formatter..
        /// </summary>
        /// <param name="propertyName">A property name.</param>
        /// <param name="value">A property value.</param>
        /// <param name="context">Value reference resolver context.</param>
        /// <returns>A result string value.</returns>
        public static string? ConvertToString(string propertyName, object? value, ResolveValueReferenceContext context)
        {
            // The context supplies both the value formatter and the syntax detector, so a null
            // context cannot be passed through.
            ExceptionHelper.ThrowIfNull(context, nameof(context));
            // This may return an empty string for a null value, depending on the detected syntax.
            return context.ValueFormatter.ConvertToString(propertyName, value, context.SyntaxDetector);
        }
    }
}
