namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Provides enumerated values indicating the kind of the object classes
    /// described by <see cref="DirectorySchemaObjectTypeInfo"/>.
    /// </summary>
    public enum DirectorySchemaObjectTypeKind
    {
        /// <summary>
        /// Describes a structural object class which 
        /// can be instantiated directly in the directory tree.
        /// </summary>
        Structural,

        /// <summary>
        /// Describes an abstract object class which
        /// may only be used to derive structural
        /// or abstract classes.
        /// </summary>
        Abstract,

        /// <summary>
        /// Describes an auxiliary object class which
        /// may be used to augment the set of attributes
        /// of an object which has a particular structural
        /// object class.
        /// </summary>
        Auxiliary
    }
}
