/*
 * Supplies one shared position with no source: line, column and offset are zero, the file and full
 * script are null, and the line text is empty.
 */
using System.Management.Automation.Language;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal sealed class EmptyScriptPosition : IScriptPosition
    {
        public static EmptyScriptPosition Instance { get; } = new EmptyScriptPosition();

        public string File => null;

        public int LineNumber => 0;

        public int ColumnNumber => 0;

        public int Offset => 0;

        public string Line => string.Empty;

        public string GetFullScript()
        {
            return null;
        }
    }
}
