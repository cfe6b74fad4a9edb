using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Enumerates options that specify property behavior.
    /// May be combined according to the bit mask principle.
    /// </summary>
    [Flags]
    public enum DirectorySchemaPropertyOptions
    {
        /// <summary>
        /// Property does not have any specific options set.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Property is a collection that may contain zero, one or more values.
        /// </summary>
        MultiValued = 0x01,

        /// <summary>
        /// Property is readable.
        /// </summary>
        CanRead = 0x02,

        /// <summary>
        /// Property values can be changed after instantiation.
        /// </summary>
        CanWrite = 0x04,

        /// <summary>
        /// Property values can be assigned upon instantiation.
        /// </summary>
        CanWriteOnCreate = 0x08,

        /// <summary>
        /// Property is a part of a "rich" attribute set and shown by default.
        /// </summary>
        /// <remarks>
        /// Maps to mandatory, optional attributes or any auxiliary class attributes mapped to properties.
        /// </remarks>
        VisibleByDefault = 0x10,

        /// <summary>
        /// Property can be used as a column in lists.
        /// </summary>
        CanBeColumn = 0x20,

        /// <summary>
        /// Property is one of the product's own (custom) properties.
        /// </summary>
        IsAdaxesCustom = 0x40,

        /// <summary>
        /// Property cannot be used in search criteria.
        /// </summary>
        CanNotBeUsedInSearchCriteria = 0x80,
    }
}
