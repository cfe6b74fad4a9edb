/*
 * Constant node for a string literal token. It passes the token's Value to the base constant node,
 * and its own Value returns that object cast back to string.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// StringConstantExpressionAst represents a string constant.
    /// </summary>
    internal class StringConstantExpressionAst : ConstantExpressionAst
    {

        public StringConstantExpressionAst(StringToken token)
            : base(token.Extent, token.Value)
        {
        }

        public string Value
        {
            get { return (string)base.Value; }
        }
    }
}
