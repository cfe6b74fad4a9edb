namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents a property aliases resolver.
    /// </summary>
    public interface IPropertyAliasResolver
    {
        /// <summary>
        /// Resolves the supplied <paramref name="propertyNameOrAlias"/> or returns alias if it is not defined.
        /// </summary>
        /// <param name="propertyNameOrAlias">Property alias or name.</param>
        /// <returns>Property name.</returns>
        string Resolve(string propertyNameOrAlias);
    }
}
