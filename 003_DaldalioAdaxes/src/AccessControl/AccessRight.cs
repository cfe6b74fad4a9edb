using System;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Directory access rights of an access mask (the ADS_RIGHT_* values of the Windows SDK).
    /// </summary>
    [Flags]
    public enum AccessRight
    {
        /// <summary>
        /// An extended right (ADS_RIGHT_DS_CONTROL_ACCESS).
        /// </summary>
        ControlAccess = 0x00000100,
    }
}
