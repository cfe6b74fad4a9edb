using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// A validation message that points at a place in a text box's text: the balloon is shown at
    /// the caret placed at that position.
    /// </summary>
    public class TextboxErrorInfo : ErrorInfo
    {
        protected TextboxErrorInfo(string scope, ToolTipIcon errorLevel, string title, string text, int errorStartPos)
            : base(scope, errorLevel, title, text)
        {
            ErrorStartPos = errorStartPos;
        }

        /// <summary>
        /// Zero-based index of the first wrong character in the text.
        /// </summary>
        public int ErrorStartPos { get; private set; }

        public static IErrorInfo CreateError(string scope, string title, string text, int errorStartPos)
        {
            return new TextboxErrorInfo(scope, ToolTipIcon.Error, title, text, errorStartPos);
        }
    }
}
