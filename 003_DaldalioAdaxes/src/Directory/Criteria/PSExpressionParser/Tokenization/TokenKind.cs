namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// Kinds of the tokens of the criteria expression language.
    /// </summary>
    internal enum TokenKind
    {
        Unknown = 0,
        Variable,
        Identifier,
        Number,
        StringLiteral,
        LParen,
        RParen,
        Dot,
        /// <summary>
        /// A comparison operator such as -eq, -like or -in.
        /// </summary>
        Compare,
        And,
        Or,
        EndOfInput,
    }
}
