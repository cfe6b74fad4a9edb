namespace Daldalio.Adaxes.Web.Migration.UI.Utils.Interop
{
    /// <summary>
    /// Combo box control messages (CBM_*, commctrl.h) that the wizard sends.
    /// </summary>
    internal enum CBM
    {
        /// <summary>
        /// CB_SETCUEBANNER: sets the grey hint text shown while the combo box is empty.
        /// </summary>
        SETCUEBANNER = 0x1703,
    }
}
