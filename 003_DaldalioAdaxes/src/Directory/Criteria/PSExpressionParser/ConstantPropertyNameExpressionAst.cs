/*
 * Leaf node holding a property name copied verbatim from a token's text, along with that token's
 * extent.
 */
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal class ConstantPropertyNameExpressionAst : PropertyNameExpressionAst
    {
        private readonly string propertyName;

        public ConstantPropertyNameExpressionAst(Token token) : base(token.Extent)
        {
            this.propertyName = token.Text;
        }

        public string PropertyName => this.propertyName;
    }
}
