using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.MVP
{
    /// <summary>
    /// A validation message for one model property. The scope is that property's name, which
    /// views map to the control that shows the balloon.
    /// </summary>
    public interface IErrorInfo
    {
        string Scope { get; }

        /// <summary>
        /// The icon of the balloon or message box: error or warning.
        /// </summary>
        ToolTipIcon ErrorLevel { get; }

        string Title { get; }

        string Text { get; }
    }
}
