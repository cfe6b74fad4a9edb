using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Expiration condition type
    /// </summary>
    /// <seealso cref="IAdmExpirationCondition"/>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_EXPIRATIONTYPE_ENUM : int
    {
        /// <summary>
        /// Checking account expiration 
        /// </summary>
        ADM_EXPIRATIONTYPE_ACCOUNT = 0,
        /// <summary>
        /// Checking password expiration
        /// </summary>
        ADM_EXPIRATIONTYPE_PASSWORD = 1
    }
}
