/*
 * Builds a description of a schema object class for the client: its name, display name, directory
 * type and the name of its RDN attribute.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    public class DirectorySchemaObjectTypeDto
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public DirectoryTypes DirectoryType { get; set; }

        public string RdnType { get; set; }

        public static DirectorySchemaObjectTypeDto Create(ObjectClass objectClass)
        {
            // A null objectClass throws here. RdnAttribute must also be non-null, because the
            // initializer below reads its ItemName without a check.
            ExceptionHelper.ThrowIfNull(objectClass, nameof(objectClass));
            var dto = new DirectorySchemaObjectTypeDto
            {
                Name = objectClass.Name,
                DisplayName = objectClass.DisplayName,
                DirectoryType = objectClass.DirectoryType,
                RdnType = objectClass.RdnAttribute.ItemName
            };
            return dto;
        }
    }
}
