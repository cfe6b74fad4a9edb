/*
 * Builds a sorted table of line-start offsets once per input text. Line and column queries then
 * run as binary searches over that table.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// Turns offsets into the input into 1-based line and column numbers.
    /// </summary>
    internal sealed class PositionHelper
    {
        private readonly int[] lineStartMap;

        internal PositionHelper(string scriptText)
        {
            ScriptText = scriptText;

            List<int> lineStarts = new List<int> { 0 };
            for (int i = 0; i < scriptText.Length; i++)
            {
                char c = scriptText[i];
                if (c == '\r' && i + 1 < scriptText.Length && scriptText[i + 1] == '\n')
                    i++;
                if (c == '\r' || c == '\n')
                    lineStarts.Add(i + 1);
            }
            lineStartMap = lineStarts.ToArray();
        }

        internal string ScriptText { get; }

        internal int LineFromOffset(int offset)
        {
            int line = System.Array.BinarySearch(lineStartMap, offset);
            if (line < 0)
                line = ~line - 1;
            return line + 1;
        }

        internal int ColumnFromOffset(int offset)
        {
            // Columns are 1-based, so offset 4 on a line starting at 3 is column 2.
            return offset - lineStartMap[LineFromOffset(offset) - 1] + 1;
        }

        internal string LineText(int line)
        {
            int start = lineStartMap[line - 1];
            // The last line ends at the end of the text.
            int end = line < lineStartMap.Length ? lineStartMap[line] : ScriptText.Length;
            return ScriptText.Substring(start, end - start).TrimEnd('\r', '\n');
        }
    }
}
