/*
 * Root of the expression tree: every node keeps the script extent locating its source text.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal abstract class Ast
    {
        protected Ast(IScriptExtent extent)
        {
            this.Extent = extent;
        }

        public IScriptExtent Extent { get; internal set; }
    }
}
