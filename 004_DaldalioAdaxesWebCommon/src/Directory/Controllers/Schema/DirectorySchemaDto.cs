/*
 * Carries a directory schema as a list of property descriptions and a list of object type
 * descriptions. Both lists are required and are stored by reference, so later changes made through
 * the caller's lists show in Properties and ObjectTypes.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    public class DirectorySchemaDto
    {
        public DirectorySchemaDto(
            IList<DirectorySchemaPropertyDto> properties,
            IList<DirectorySchemaObjectTypeDto> objectTypes)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }

            this.properties = properties;
            this.objectTypes = objectTypes;
        }

        public IList<DirectorySchemaPropertyDto> Properties { get => properties; }
        public IList<DirectorySchemaObjectTypeDto> ObjectTypes { get => objectTypes; }

        private readonly IList<DirectorySchemaPropertyDto> properties;
        private readonly IList<DirectorySchemaObjectTypeDto> objectTypes;
    }
}
