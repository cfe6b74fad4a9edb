using System;

namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// A directory object as the service hands it to the web apps.
    /// </summary>
    public class DirectoryObjectDto
    {
        /// <summary>
        /// For derived DTOs built by deserializers: nothing is set.
        /// </summary>
        public DirectoryObjectDto()
        {
        }

        /// <summary>
        /// For deserialization: only the object type and its code are known.
        /// </summary>
        public DirectoryObjectDto(string objectType, DirectoryObjectTypeCode objectTypeCode)
        {
            this.ObjectType = objectType;
            this.ObjectTypeCode = objectTypeCode;
        }

        public DirectoryObjectDto(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode)
            : this(objectType, objectTypeCode)
        {
            this.Guid = guid;
            this.DN = dn;
        }

        public Guid Guid { get; set; }
        public string DN { get; set; }
        public string DisplayName { get; set; }
        public string ObjectType { get; set; }
        public string DomainName { get; set; }
        public DirectoryObjectTypeCode ObjectTypeCode { get; set; }
        public global::Daldalio.Adaxes.Directory.DirectoryType DirectoryType { get; set; }
        public DeletedObjectInfo DeletedObjectInfo { get; set; }

        /// <summary>
        /// Keys are case-insensitive; the collection is created per instance.
        /// </summary>
        public DirectoryPropertyCollection Properties { get; set; } = new DirectoryPropertyCollection();
    }
}
