/*
 * Mutable property bag describing a property for criteria: its names, syntax, whether it is
 * multi-valued or may be empty, and its directory type.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.Core.Controllers.Criteria
{
    public class CriteriaPropertyDto
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public SyntaxType Syntax { get; set; }
        public bool MultiValued { get; set; }
        public bool CanBeEmpty { get; set; }
        public DirectoryTypes DirectoryType { get; set; }
    }
}
