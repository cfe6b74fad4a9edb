using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Comparison operators
    /// </summary>
    /// <seealso cref="IAdmPasswordAge"/>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_PERIODCOMPARISONOPERATOR_ENUM : int
    {
        /// <summary>
        /// object&lt;value
        /// </summary>
        ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN = 0,
        /// <summary>
        /// object&gt;value
        /// </summary>
        ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN = 1,
        /// <summary>
        /// object=value
        /// </summary>
        ADM_EXPIRATIONCOMPARISONOPERATOR_EXACTLY = 2
    }
}
