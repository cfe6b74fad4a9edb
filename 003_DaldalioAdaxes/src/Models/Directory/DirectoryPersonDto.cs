/*
 * Adds a thumbnail photo, held as raw bytes, to the directory object DTO; both constructors only
 * forward their arguments to the base.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// Base for person-like entries.
    /// </summary>
    public class DirectoryPersonDto : DirectoryObjectDto
    {
        /// <summary>
        /// Null unless set after construction, since neither constructor fills it.
        /// </summary>
        public byte[] ThumbnailPhoto { get; set; }

        public DirectoryPersonDto(string objectType, DirectoryObjectTypeCode objectTypeCode)
            : base(objectType, objectTypeCode) { }

        public DirectoryPersonDto(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode)
            : base(guid, dn, objectType, objectTypeCode) { }
    }
}
