namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// A base class for all value modifiers that implement additional value reference syntax.
    /// </summary>
    public abstract class ValueReferenceModifier
    {
        /// <summary>
        /// Invoked before the given value formatted using formatters.
        /// </summary>
        /// <param name="propertyName">A property name.</param>
        /// <param name="value">A property value.</param>
        /// <param name="context">The context of the resolver.</param>
        /// <returns></returns>
        public abstract object? ModifyBeforeFormatting(string propertyName, object? value, ResolveValueReferenceContext context);

        /// <summary>
        /// Invoked after the given value formatted using formatters.
        /// </summary>
        /// <param name="propertyName">A property name.</param>
        /// <param name="value">A property value.</param>
        /// <param name="context">The context of the resolver.</param>
        /// <returns>A string after all modifications.</returns>
        /// <remarks>The <see paramref="value"/> parameter must resolve to string value.</remarks>
        public abstract string? ModifyAfterFormatting(string propertyName, string? value, ResolveValueReferenceContext context);

        /// <summary>
        /// Called after formatters with the specified property name were retrieved in order to modify the formatters.
        /// Default implementation returns the formatters unmodified.
        /// </summary>
        /// <param name="formatters">The current formatters</param>
        public virtual ValueReferenceFormatter[]? UpdateFormatters(ValueReferenceFormatter[]? formatters)
        {
            // Overrides may add, remove or reorder formatters. The resolver runs whatever array is
            // returned, in its order.
            return formatters;
        }
    }
}
