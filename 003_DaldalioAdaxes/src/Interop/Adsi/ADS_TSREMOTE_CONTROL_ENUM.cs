using System;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Remote control (shadowing) levels of a user's Terminal Services sessions; the numbers are those
    /// of the EnableRemoteControl values of the Windows Terminal Services user extension.
    /// </summary>
    public enum ADS_TSREMOTE_CONTROL_ENUM
    {
        ADS_TSREMOTE_CONTROL_DISABLE = 0,
        ADS_TSREMOTE_CONTROL_ENABLE_INPUT_NOTIFY = 1,
        ADS_TSREMOTE_CONTROL_ENABLE_INPUT_NO_NOTIFY = 2,
        ADS_TSREMOTE_CONTROL_ENABLE_NO_INPUT_NOTIFY = 3,
        ADS_TSREMOTE_CONTROL_ENABLE_NO_INPUT_NO_NOTIFY = 4,
    }
}
