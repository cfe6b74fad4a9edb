namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using Adsi;
    using Interop.Adsi;
    using Models.Directory;

    /// <summary>
    /// Current values of one property. Errors and Usns are optional and may be null.
    /// </summary>
    [Serializable]
    public class PropertyValuesDto
    {
        public string PropertyName { get; set; } = null!;

        /// <summary>
        /// All the property values in string form. It can be Object, DN, or numeric or Boolean scalar.
        /// Can return null if the property has no values yet.
        /// </summary>
        public DirectoryValueDto[] Values { get; set; } = null!;

        public DirectoryValueFormatErrorDto[]? Errors { get; set; }

        public int[]? Usns { get; set; }

        /// <summary>
        /// Marks values changed in the session but not yet saved.
        /// </summary>
        public bool Dirty { get; set; }
    }
}
