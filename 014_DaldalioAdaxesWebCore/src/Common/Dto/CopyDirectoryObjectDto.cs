/*
 * Carries a directory property collection for a copy operation; the collection is stored as given,
 * may be null, and can be replaced later through Properties.
 */
using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;
namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class CopyDirectoryObjectDto
    {
        private DirectoryPropertyCollection properties;

        public CopyDirectoryObjectDto(DirectoryPropertyCollection properties)
        {
            this.properties = properties;
        }

        public DirectoryPropertyCollection Properties { get { return this.properties; } set { this.properties = value; } }
    }
}
