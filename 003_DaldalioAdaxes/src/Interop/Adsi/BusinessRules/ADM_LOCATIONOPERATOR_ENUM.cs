using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// ADM_LOCATIONOPERATOR
    /// </summary>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_LOCATIONOPERATOR_ENUM : int
    {
        /// <summary>
        /// The object is in the specified location
        /// </summary>
        ADM_LOCATIONOPERATOR_IS = 0,
        /// <summary>
        /// The object isn't in the specified location
        /// </summary>
        ADM_LOCATIONOPERATOR_ISNOT = 1,
        /// <summary>
        /// The object is in or under the specified location
        /// </summary>
        ADM_LOCATIONOPERATOR_ISUNDER = 2,
        /// <summary>
        /// The object isn't in or under the specified location
        /// </summary>
        ADM_LOCATIONOPERATOR_ISNOTUNDER = 3
    }
}
