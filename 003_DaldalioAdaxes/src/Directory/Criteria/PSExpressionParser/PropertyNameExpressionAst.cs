/*
 * Base for a comparison's left side: a constant property name or a variable resolved to one.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal abstract class PropertyNameExpressionAst : Ast
    {
        public PropertyNameExpressionAst(IScriptExtent extent)
            : base(extent)
        {
        }
    }
}
