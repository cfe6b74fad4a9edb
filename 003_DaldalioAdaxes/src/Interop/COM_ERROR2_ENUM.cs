using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// Win32 error codes the service reports through COM (turned into HRESULTs with
    /// <see cref="ComHresult.FromWin32"/>).
    /// </summary>
    [ComVisible(true)]
    public enum COM_ERROR2_ENUM
    {
        /// <summary>
        /// The request is not supported (ERROR_NOT_SUPPORTED).
        /// </summary>
        ADM_E_NOTSUPPORTED2 = 50,
    }
}
