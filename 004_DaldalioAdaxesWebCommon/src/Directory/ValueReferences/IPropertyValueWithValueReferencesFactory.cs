namespace Daldalio.Adaxes.Web.Common.Directory.ValueReferences
{
    /// <summary>
    /// Builds values that may hold value references, keeping plain values when none apply.
    /// </summary>
    public interface IPropertyValueWithValueReferencesFactory
    {
        /// <summary>
        /// Create object which represents value which can include value
        /// references like [UserProperty('mail')]. etc. The data like
        /// property name and class name are used to get
        /// <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmTop.GetDataValue(string)"/>.
        /// </summary>
        /// <param name="value">String or array of strings.</param>
        /// <param name="propertyName">The property name.</param>
        /// <param name="targetObjectClassName">The object class name.</param>
        /// <returns>Object which represents strings with value references or just the <paramref name="value"/>.</returns>
        object Create(object value, string propertyName, string targetObjectClassName);

        /// <summary>
        /// Tries to create object which represents value which can include
        /// value references like [UserProperty('mail')]. etc.
        /// </summary>
        /// <param name="propertyValue">String or array of strings.</param>
        /// <param name="targetObjectClassName">The object class name.</param>
        /// <returns>Object which represents strings with value references or just the <paramref name="propertyValue"/>.</returns>
        object TryCreateValueReferencesExpression(object propertyValue, string targetObjectClassName);
    }
}
