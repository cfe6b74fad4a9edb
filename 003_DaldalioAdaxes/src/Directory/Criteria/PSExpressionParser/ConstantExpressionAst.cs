/*
 * Wraps a literal value as a leaf node. It is built either from any value plus an extent, or from
 * a number token whose parsed value and extent it copies.
 */
using System.Management.Automation.Language;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal class ConstantExpressionAst : ValueAst
    {
        public ConstantExpressionAst(IScriptExtent extent, object value) : base(extent)
        {
            this.Value = value;
        }

        internal ConstantExpressionAst(NumberToken token) : base(token.Extent)
        {
            this.Value = token.Value;
        }

        public object Value { get; }
    }
}
