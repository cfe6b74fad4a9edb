using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Comparison operator for checking expiration conditions
    /// </summary>
    /// <seealso cref="IAdmExpirationCondition"/>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_EXPIRATIONOPERATOR_ENUM : int
    {
        /// <summary>
        /// Will expire
        /// </summary>
        ADM_EXPIRATIONOPERATOR_WILLEXPIRE = 0,
        /// <summary>
        /// Expired
        /// </summary>
        ADM_EXPIRATIONOPERATOR_EXPIRED = 1,
        /// <summary>
        /// Has expired
        /// </summary>
        ADM_EXPIRATIONOPERATOR_HASEXPIRED = 2,
        /// <summary>
        /// Hasn't expired yet
        /// </summary>
        ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED = 3,
        /// <summary>
        /// Never expires
        /// </summary>
        ADM_EXPIRATIONOPERATOR_NEVEREXPIRES = 4,
        /// <summary>
        /// Expires
        /// </summary>
        ADM_EXPIRATIONOPERATOR_EXPIRES = 5
    }
}
