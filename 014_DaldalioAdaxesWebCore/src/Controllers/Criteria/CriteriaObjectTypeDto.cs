/*
 * Mutable property bag describing an object type for criteria: its names, directory type and a
 * default property name.
 */
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Web.Core.Controllers.Criteria
{
    public class CriteriaObjectTypeDto
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public DirectoryTypes DirectoryType { get; set; }
        public string DefaultPropertyName { get; set; }
    }
}
