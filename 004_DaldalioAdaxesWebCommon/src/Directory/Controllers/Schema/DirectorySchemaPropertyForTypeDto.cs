/*
 * Links one property to one object type. Index points into the shared property list, and
 * DisplayName is set only when the type's name differs. Options carries the required and RDN
 * flags.
 */
using System.ComponentModel;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    public class DirectorySchemaPropertyForTypeDto
    {
        public int Index { get; set; }

        [DefaultValue((string)null)]
        public string DisplayName { get; set; }

        [DefaultValue(DirectorySchemaPropertyForTypeOptions.None)]
        public DirectorySchemaPropertyForTypeOptions Options { get; set; }

        public DirectoryTypes DirectoryType { get; set; }
    }
}
