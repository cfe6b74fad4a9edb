/*
 * Describes a span of the expression text in the shape of PowerShell's IScriptExtent. Nothing but
 * the two offsets and the shared PositionHelper is stored. Line numbers, column numbers and text
 * are worked out again on every read. File is always null because the input is a plain string.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// A range of the input of the tokenizer, from StartOffset up to (not including) EndOffset.
    /// </summary>
    internal sealed class InternalScriptExtent : IScriptExtent
    {
        internal InternalScriptExtent(PositionHelper positionHelper, int startOffset, int endOffset)
        {
            PositionHelper = positionHelper;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        internal PositionHelper PositionHelper { get; }

        public string File => null;

        /// <summary>
        /// Each read builds a new position object, so two reads give equal but separate objects.
        /// </summary>
        public IScriptPosition StartScriptPosition => new InternalScriptPosition(PositionHelper, StartOffset);

        public IScriptPosition EndScriptPosition => new InternalScriptPosition(PositionHelper, EndOffset);

        public int StartLineNumber => PositionHelper.LineFromOffset(StartOffset);

        public int StartColumnNumber => PositionHelper.ColumnFromOffset(StartOffset);

        public int EndLineNumber => PositionHelper.LineFromOffset(EndOffset);

        public int EndColumnNumber => PositionHelper.ColumnFromOffset(EndOffset);

        public int StartOffset { get; }

        public int EndOffset { get; }

        /// <summary>
        /// An extent from offset 3 to 7 yields the four characters at 3 to 6. An empty extent, such
        /// as EndOfInput's, yields "".
        /// </summary>
        public string Text => PositionHelper.ScriptText.Substring(StartOffset, EndOffset - StartOffset);

        public override string ToString()
        {
            return Text;
        }
    }
}
