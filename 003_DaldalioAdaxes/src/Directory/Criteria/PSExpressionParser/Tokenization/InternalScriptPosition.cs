/*
 * A single offset into the expression text in the shape of PowerShell's IScriptPosition. Line,
 * column and line text are computed from the PositionHelper on every call, so creating a position
 * costs almost nothing.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// A point in the input of the tokenizer.
    /// </summary>
    internal sealed class InternalScriptPosition : IScriptPosition
    {
        private readonly PositionHelper positionHelper;

        internal InternalScriptPosition(PositionHelper positionHelper, int offset)
        {
            this.positionHelper = positionHelper;
            Offset = offset;
        }

        public string File => null;

        public int LineNumber => positionHelper.LineFromOffset(Offset);

        public int ColumnNumber => positionHelper.ColumnFromOffset(Offset);

        public int Offset { get; }

        /// <summary>
        /// The line is returned without its trailing line break.
        /// </summary>
        public string Line => positionHelper.LineText(LineNumber);

        public string GetFullScript()
        {
            return positionHelper.ScriptText;
        }
    }
}
