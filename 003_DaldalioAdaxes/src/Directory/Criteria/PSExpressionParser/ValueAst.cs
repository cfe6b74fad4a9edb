using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// Base Element that produces a value
    /// </summary>
    /// <remarks>ValueAst type was introduced explicitly
    /// to separate it from <see cref="PropertyNameExpressionAst"/></remarks>
    internal abstract class ValueAst : Ast
    {
        /// <override />
        protected ValueAst(IScriptExtent extent)
            : base(extent)
        {
        }
    }
}
