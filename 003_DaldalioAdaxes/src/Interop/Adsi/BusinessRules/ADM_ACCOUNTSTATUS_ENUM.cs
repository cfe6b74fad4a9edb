using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Account status
    /// </summary>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_ACCOUNTSTATUS_ENUM : int
    {
        /// <summary>
        /// The account is enabled.
        /// </summary>
        ADM_ACCOUNTSTATUS_ENABLED = 0,
        /// <summary>
        /// The account is disabled.
        /// </summary>
        ADM_ACCOUNTSTATUS_DISABLED = 1,
        /// <summary>
        /// The account is locked.
        /// </summary>
        ADM_ACCOUNTSTATUS_LOCKED = 2,
        /// <summary>
        /// The account is not locked.(for internal use)
        /// </summary>
        ADM_ACCOUNTSTATUS_NOTLOCKED = 3
    }
}
