using System;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// Extra facts about a token.
    /// </summary>
    [Flags]
    internal enum TokenFlags
    {
        None = 0,
        /// <summary>
        /// The token is a binary operator (-and, -or or a comparison).
        /// </summary>
        BinaryOperator = 0x0001,
    }
}
