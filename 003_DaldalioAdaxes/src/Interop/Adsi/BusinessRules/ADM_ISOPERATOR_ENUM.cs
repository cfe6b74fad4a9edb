using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// ADM_ISOPERATOR
    /// </summary>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_ISOPERATOR_ENUM : int
    {
        /// <summary>
        /// «Is» operator
        /// </summary>
        ADM_ISOPERATOR_IS = 0,
        /// <summary>
        /// «Isn't» operator
        /// </summary>
        ADM_ISOPERATOR_ISNOT = 1,

    }
}
