namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// A quoted string literal; <see cref="Value"/> holds the text without quotes and escapes.
    /// </summary>
    internal class StringToken : Token
    {
        internal StringToken(InternalScriptExtent scriptExtent, string value, TokenFlags tokenFlags)
            : base(scriptExtent, TokenKind.StringLiteral, tokenFlags)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
