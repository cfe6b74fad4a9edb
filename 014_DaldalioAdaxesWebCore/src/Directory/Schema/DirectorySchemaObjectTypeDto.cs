using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Represents a directory object type (<see cref="ObjectClass"/>) for a web session.
    /// </summary>
    public class DirectorySchemaObjectTypeDto
    {
        /// <summary>
        /// Gets or sets the name of the object type.
        /// </summary>
        /// <value>
        /// The name of the object type.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets object type display name that will be shown in client-side
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the type of the directory.
        /// </summary>
        /// <value>
        /// The type of the directory.
        /// </value>
        public DirectoryTypes DirectoryType { get; set; }

        /// <summary>
        /// Prepares the DTO object that will be used on client-side.
        /// </summary>
        public static DirectorySchemaObjectTypeDto Create(ObjectClass objectClass)
        {
            // Only the fields the client needs are copied. DirectoryType tells the client which
            // directory kinds the class belongs to.
            ExceptionHelper.ThrowIfNull(objectClass, "objectClass");
            return new DirectorySchemaObjectTypeDto()
            {
                Name = objectClass.Name,
                DisplayName = objectClass.DisplayName,
                DirectoryType = objectClass.DirectoryType,
            };
        }
    }
}
