/*
 * Pairs an object type's name with a generic display name. Both are stored in readonly fields at
 * construction and exposed only through getters, so an instance never changes.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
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
            get { return name; }
        }

        public string GenericDisplayName
        {
            get { return genericDisplayName; }
        }
    }
}
