using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
    [SuppressUnmanagedCodeSecurity]
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// Reads the caret position, in client coordinates of the window that owns the caret.
        /// Returns false when it cannot be read.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCaretPos(out Point lpPoint);
    }
}
