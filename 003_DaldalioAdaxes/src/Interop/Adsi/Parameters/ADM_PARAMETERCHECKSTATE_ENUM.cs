using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Defines the state of a Check Box parameter. The values are the raw check states stored for
    /// the parameter: 0 unchecked, 1 checked, 2 undetermined.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_PARAMETERCHECKSTATE_ENUM
    {
        /// <summary>
        /// The check box is cleared.
        /// </summary>
        ADM_PARAMETERCHECKSTATE_UNCHECKED = 0,

        /// <summary>
        /// The check box is selected.
        /// </summary>
        ADM_PARAMETERCHECKSTATE_CHECKED = 1,

        /// <summary>
        /// The check box is in the third, undetermined state.
        /// </summary>
        ADM_PARAMETERCHECKSTATE_UNDETERMINED = 2,
    }
}
