/*
 * Carries a property's name, its generic display name and a read-only map of further display
 * names, all fixed at construction. The dictionary reference is stored as given. Any change made
 * through another reference to the same object shows through DisplayNames.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    public class DirectorySchemaPropertyDisplayNameDto
    {
        private readonly string name;
        private readonly string genericDisplayName;
        private readonly IReadOnlyDictionary<string, string> displayNames;

        public DirectorySchemaPropertyDisplayNameDto(string name, 
            string genericDisplayName, IReadOnlyDictionary<string, string> displayNames)
        {
            this.name = name;
            this.genericDisplayName = genericDisplayName;
            this.displayNames = displayNames;
        }

        public string Name
        {
            get { return name; }
        }

        public string GenericDisplayName
        {
            get { return genericDisplayName; }
        }

        public IReadOnlyDictionary<string, string> DisplayNames
        {
            get { return displayNames; }
        }
    }
}
