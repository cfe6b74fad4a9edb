/*
 * Immutable holder for an object type's name and its generic display name, each set once in the
 * constructor. Neither value is validated, so nulls pass through unchanged.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    public class DirectorySchemaObjectTypeDisplayNameDto
    {
        private readonly string name;
        private readonly string genericDisplayName;

        public DirectorySchemaObjectTypeDisplayNameDto(string name, string genericDisplayName)
        {
            this.name = name;
            this.genericDisplayName = genericDisplayName;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string GenericDisplayName
        {
            get { return this.genericDisplayName; }
        }
    }
}
