/*
 * Supplies one shared extent for nodes that have no source location. Every line, column and offset
 * is zero, the file is null and the text is empty. Both positions point to the shared empty
 * position.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal sealed class EmptyScriptExtent : IScriptExtent
    {
        public static EmptyScriptExtent Instance { get; } = new EmptyScriptExtent();

        public string File => null;

        public IScriptPosition StartScriptPosition => EmptyScriptPosition.Instance;

        public IScriptPosition EndScriptPosition => EmptyScriptPosition.Instance;

        public int StartLineNumber => 0;

        public int StartColumnNumber => 0;

        public int EndLineNumber => 0;

        public int EndColumnNumber => 0;

        public int StartOffset => 0;

        public int EndOffset => 0;

        public string Text => string.Empty;

        /// <summary>
        /// Counts any extent as equal when it has no file, no text, and all four line and column
        /// numbers are zero. Offsets are not compared, so a real extent with nonzero offsets but
        /// zero lines and columns still matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is IScriptExtent scriptExtent))
                return false;

            if (string.IsNullOrEmpty(scriptExtent.File) &&
                scriptExtent.StartLineNumber == this.StartLineNumber &&
                scriptExtent.StartColumnNumber == this.StartColumnNumber &&
                scriptExtent.EndLineNumber == this.EndLineNumber &&
                scriptExtent.EndColumnNumber == this.EndColumnNumber &&
                string.IsNullOrEmpty(scriptExtent.Text))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Uses the default object hash, which is not derived from the fields compared in
            // Equals.
            return base.GetHashCode();
        }
    }
}
