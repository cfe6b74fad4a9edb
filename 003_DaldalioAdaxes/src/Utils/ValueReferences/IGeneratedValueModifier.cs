namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Represents generated value modifier.
    /// </summary>
    public interface IGeneratedValueModifier
    {
        /// <summary>
        /// Modifies the generated value.
        /// </summary>
        /// <param name="value">Generated value.</param>
        /// <returns>Modified value.</returns>
        object Modify(object value);
    }
}
