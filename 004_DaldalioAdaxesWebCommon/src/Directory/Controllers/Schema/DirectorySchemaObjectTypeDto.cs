/*
 * Describes one object class in a schema response. Create copies its name, display name and
 * directory type from an ObjectClass. Properties holds per-type entries that point into the
 * response's shared property list by index.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Schema;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    public class DirectorySchemaObjectTypeDto
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public DirectoryTypes DirectoryType { get; set; }

        public static DirectorySchemaObjectTypeDto Create(ObjectClass source)
        {
            ExceptionHelper.ThrowIfNull(source, nameof(source));
            return new DirectorySchemaObjectTypeDto
            {
                Name = source.Name,
                DisplayName = source.DisplayName,
                DirectoryType = source.DirectoryType
            };
        }

        /// <summary>
        /// Get-only and created empty; LoadSchemaForObjectClasses fills it in place, in the order
        /// the attributes are processed.
        /// </summary>
        public IList<DirectorySchemaPropertyForTypeDto> Properties { get; } = new List<DirectorySchemaPropertyForTypeDto>();
    }
}
