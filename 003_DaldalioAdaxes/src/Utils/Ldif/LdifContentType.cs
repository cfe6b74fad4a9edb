namespace Daldalio.Adaxes.Utils.Ldif
{
    /// <summary>
    /// Represents LDIF content type.
    /// </summary>
    public enum LdifContentType
    {
        /// <summary>
        /// Attribute definition.
        /// </summary>
        Attribute,
        /// <summary>
        /// Add modification.
        /// </summary>
        Add,
        /// <summary>
        /// Delete modification.
        /// </summary>
        Delete,
        /// <summary>
        /// Common modification.
        /// </summary>
        Modification,
        /// <summary>
        /// Modification of DN.
        /// </summary>
        ModDN
    }
}
