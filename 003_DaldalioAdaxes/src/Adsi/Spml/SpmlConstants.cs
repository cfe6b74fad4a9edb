namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Lower-case attribute name; the attribute dictionaries compare names case-sensitively.
    /// </summary>
    internal static class SpmlConstants
    {
        /// <summary>
        /// The SPML object class attribute.
        /// </summary>
        public const string ObjectClass = "objectclass";
    }
}
