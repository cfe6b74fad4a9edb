/*
 * Holds one validation message with its scope, title, text and icon, and because the constructor
 * is protected, callers get an instance only through the two static factories, which set the icon
 * to Error or Warning.
 */
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// A validation message that points at a whole control.
    /// </summary>
    public class ErrorInfo : IErrorInfo
    {
        protected ErrorInfo(string scope, ToolTipIcon errorLevel, string title, string text)
        {
            Scope = scope;
            ErrorLevel = errorLevel;
            Title = title;
            Text = text;
        }

        /// <summary>
        /// The property setters are private, so each value is fixed when the constructor runs.
        /// </summary>
        public string Scope { get; private set; }

        public ToolTipIcon ErrorLevel { get; private set; }

        public string Title { get; private set; }

        public string Text { get; private set; }

        /// <summary>
        /// The factory returns the interface type, so callers depend only on IErrorInfo and not on
        /// this class.
        /// </summary>
        public static IErrorInfo CreateError(string scope, string title, string text)
        {
            return new ErrorInfo(scope, ToolTipIcon.Error, title, text);
        }

        public static IErrorInfo CreateWarning(string scope, string title, string text)
        {
            return new ErrorInfo(scope, ToolTipIcon.Warning, title, text);
        }
    }
}
