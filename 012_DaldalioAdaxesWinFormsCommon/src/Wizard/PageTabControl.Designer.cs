using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    internal partial class PageTabControl
    {
        /// <summary>
        /// Sets up the keys that switch pages (Ctrl+Tab, Ctrl+Shift+Tab, Ctrl+PageUp,
        /// Ctrl+PageDown), which OnKeyDown swallows while the frame is hidden, and moves focus
        /// into the selected page when the control gets it.
        /// </summary>
        public PageTabControl(bool hideTabFrame)
        {
            _keys = new[]
            {
                Keys.Control | Keys.Tab,
                Keys.Control | Keys.Shift | Keys.Tab,
                Keys.Control | Keys.PageUp,
                Keys.Control | Keys.PageDown,
            };
            GotFocus += PageTabControlGotFocus;
            HideTabFrame = hideTabFrame;
        }
    }
}
