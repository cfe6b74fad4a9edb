/*
 * Common base for expression nodes; it adds nothing beyond the extent held by the root node.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal abstract class ExpressionAst : Ast
    {
        protected ExpressionAst(IScriptExtent extent) : base(extent)
        {
        }
    }
}
