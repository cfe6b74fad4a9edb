/*
 * Payload for changing a directory object: property modifications, optional Office 365 account
 * changes and an optional photo. A null property list becomes an empty array, but O365 and Photo
 * stay null when absent, so callers must check those two.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using Daldalio.Adaxes.Web.Common.Directory.Office365;

    public class ModifyDirectoryObjectModel
    {
        private DirectoryPropertyModification[] properties;
        private O365AccountPropertiesModification o365;
        private byte[] photo;

        public ModifyDirectoryObjectModel(DirectoryPropertyModification[] properties, O365AccountPropertiesModification o365, byte[] photo)
        {
            this.properties = properties ?? new DirectoryPropertyModification[0];
            this.o365 = o365;
            this.photo = photo;
        }

        public DirectoryPropertyModification[] Properties { get { return this.properties; } }
        public O365AccountPropertiesModification O365 { get { return this.o365; } }
        public byte[] Photo { get { return this.photo; } }
    }
}
