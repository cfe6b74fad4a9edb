using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Used for transferring advanced display names to client-side.
    /// </summary>
    public class DirectorySchemaPropertyDisplayNameDto
    {
        /// <summary>
        /// Display names of one attribute. DisplayNames holds overrides keyed by a string, and
        /// GenericDisplayName is used when no override applies.
        /// </summary>
        private readonly string name;
        private readonly string genericDisplayName;
        private readonly IReadOnlyDictionary<string, string> displayNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySchemaPropertyDisplayNameDto" /> class.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="genericDisplayName">The generic display name.</param>
        /// <param name="displayNames">The objects display names.</param>
        public DirectorySchemaPropertyDisplayNameDto(string name, string genericDisplayName,
            IReadOnlyDictionary<string, string> displayNames)
        {
            this.name = name;
            this.genericDisplayName = genericDisplayName;
            // The dictionary is stored by reference and not copied, so changes the caller makes
            // later are visible here.
            this.displayNames = displayNames;
        }

        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets the generic display name.
        /// </summary>
        public string GenericDisplayName
        {
            get { return this.genericDisplayName; }
        }

        public IReadOnlyDictionary<string, string> DisplayNames { get { return this.displayNames; } }
    }
}
