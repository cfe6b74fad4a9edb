using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// A number literal; its value is an <see cref="int"/>, <see cref="long"/>, <see cref="decimal"/>
    /// or <see cref="double"/>, whichever holds it first.
    /// </summary>
    internal class NumberToken : Token
    {
        internal NumberToken(InternalScriptExtent scriptExtent, object value, TokenFlags tokenFlags)
            : base(scriptExtent, TokenKind.Number, tokenFlags)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
