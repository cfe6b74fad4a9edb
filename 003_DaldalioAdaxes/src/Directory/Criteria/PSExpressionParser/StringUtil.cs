namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// Provide a collection of useful string methods.
    /// </summary>
    internal static class StringUtil
    {
        /// <summary>
        /// Returns a string containing the specified number of spaces.
        /// </summary>
        /// <param name="indent">The number of spaces</param>
        /// <returns>The resulting string</returns>
        public static string Padding(int indent)
        {
            // Padding(3) returns three spaces and Padding(0) returns an empty string. A negative
            // indent makes the array allocation throw OverflowException.
            char[] pad = new char[indent];
            for (int i = 0; i < pad.Length; i++)
            {
                pad[i] = ' ';
            }
            return new string(pad);
        }
    }
}
