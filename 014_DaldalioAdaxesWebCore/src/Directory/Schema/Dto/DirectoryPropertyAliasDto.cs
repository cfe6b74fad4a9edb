/*
 * Names an alias for a directory type and lists the property names that the alias covers.
 */
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    public class DirectoryPropertyAliasDto
    {
        public string Name { get; set; }

        public DirectoryTypes DirectoryType { get; set; }

        public string[] Properties { get; set; }
    }
}
