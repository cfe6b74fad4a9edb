using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// ADM_M365ACCOUNT_CONDITION_TYPE_ENUM
    /// </summary>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_M365ACCOUNT_CONDITION_TYPE_ENUM : int
    {
        /// <summary>
        /// Any license
        /// </summary>
        ADM_M365ACCOUNT_CONDITION_TYPE_ISLICENSED = 0,
        /// <summary>
        /// The object is not licensed
        /// </summary>
        ADM_M365ACCOUNT_CONDITION_TYPE_ISNOTLICENSED = 1,
        /// <summary>
        /// If the object is licensed, at least one of the licensed services matches
        /// </summary>
        ADM_M365ACCOUNT_CONDITION_TYPE_SERVICESPECIFIC = 2,
        /// <summary>
        /// The object has the exact specified license
        /// </summary>
        ADM_M365ACCOUNT_CONDITION_TYPE_LICENSESPECIFIC = 3,
    }
}
