/*
 * A lexer token of kind Variable that keeps its parsed VariablePath, exposes that path's
 * unqualified part as Name, and formats itself for debug output.
 */
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    internal class VariableToken : Token
    {
        internal VariableToken(InternalScriptExtent scriptExtent, VariablePath path, TokenFlags tokenFlags)
          : base(scriptExtent, TokenKind.Variable, tokenFlags)
        {
            VariablePath = path;
        }

        internal override string ToDebugString(int indent)
        {
            // Invariant culture keeps the dump stable across locales; the indent padding comes
            // first, then kind, raw text and name.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}{1}: <{2}> Name:<{3}>",
                StringUtil.Padding(indent), Kind, Text, Name);
        }

        public string Name
        {
            get
            {
                return VariablePath.UnqualifiedPath;
            }
        }

        public VariablePath VariablePath { get; }
    }
}
