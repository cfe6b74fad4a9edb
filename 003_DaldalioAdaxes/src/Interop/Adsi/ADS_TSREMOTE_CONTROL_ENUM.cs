using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Remote control (shadowing) setting of a user's Terminal Services session: whether it is
    /// allowed, whether the user is asked, and whether the shadowing user may give input.
    /// </summary>
    [ComVisible(true)]
    public enum ADS_TSREMOTE_CONTROL_ENUM
    {
        ADS_TSREMOTE_CONTROL_DISABLE = 0,
        ADS_TSREMOTE_CONTROL_ENABLE_INPUT_NOTIFY = 1,
        ADS_TSREMOTE_CONTROL_ENABLE_NO_INPUT_NO_NOTIFY = 4,
    }
}
