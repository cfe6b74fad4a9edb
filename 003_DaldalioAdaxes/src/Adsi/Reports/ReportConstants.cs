/*
 * Report constants: -1 as the default color, and "Context" as the script variable name for both
 * reports and columns.
 */
namespace Daldalio.Adaxes.Adsi.Reports
{
    internal static class
        ReportConstants
    {
        public const int    DefaultColor = -1;
        public const string ScriptReportVariableName = "Context";
        public const string ScriptColumnVariableName = "Context";
    }
}
