namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// A comparison operator such as -eq; <see cref="OperatorName"/> is its name without the dash
    /// ("eq"), as written.
    /// </summary>
    internal class CompareOperatorToken : Token
    {
        internal CompareOperatorToken(InternalScriptExtent scriptExtent, string operatorName)
            : base(scriptExtent, TokenKind.Compare, TokenFlags.BinaryOperator)
        {
            OperatorName = operatorName;
        }

        public string OperatorName { get; }
    }
}
