namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    /// <summary>
    /// Possible directory object type kind values.
    /// </summary>
    public enum DirectorySchemaObjectTypeKind
    {
        /// <summary>
        /// Defines standard directory object type.
        /// </summary>
        Structural = 0,

        /// <summary>
        /// Defines the base type for its subtypes. The base type cannot be applied to directory objects itself.
        /// </summary>
        Abstract = 1,

        /// <summary>
        /// Defines the features of directory object type which are not constrained by container it is created in.
        /// Auxiliary type cannot be directly applied to directory objects – only extend other types.
        /// </summary>
        Auxiliary = 2
    }
}
