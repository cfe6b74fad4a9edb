using System.Globalization;
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// A token of the criteria expression language and the part of the input it was read from.
    /// </summary>
    internal class Token
    {
        private readonly InternalScriptExtent scriptExtent;

        internal Token(InternalScriptExtent scriptExtent, TokenKind kind, TokenFlags tokenFlags)
        {
            this.scriptExtent = scriptExtent;
            Kind = kind;
            TokenFlags = tokenFlags;
        }

        /// <summary>
        /// The text of the token as written in the input.
        /// </summary>
        public string Text => scriptExtent.Text;

        public TokenKind Kind { get; }

        public TokenFlags TokenFlags { get; }

        public IScriptExtent Extent => scriptExtent;

        internal virtual string ToDebugString(int indent)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}{1}: <{2}>",
                StringUtil.Padding(indent), Kind, Text);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
