/*
 * Gives three read-write options for a criteria validation: an item object type, context domains
 * and an IgnoreValues flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
    /// <summary>
    /// Options of a criteria validation.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCriteriaValidationParams
    {
        string ItemObjectType { get; set; }

        /// <summary>
        /// Crosses COM as a SAFEARRAY of strings. Null and empty stay distinct.
        /// </summary>
        string[] ContextDomains { get; set; }

        bool IgnoreValues { get; set; }
    }
}
