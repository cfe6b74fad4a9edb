/*
 * Extends the common pane Enabled switch with two pairs, each made of an enable flag and an int
 * period for password expiration. The interface gives the ints no unit or range.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Represents Change password pane settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("4C5FA707-A824-5AEB-87B9-C8DB246C442C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordPaneSettings : IAdmWebUIHomePagePaneSettings
    {
        bool TimePeriodOfPasswordExpirationEnabled { get; set; }

        /// <summary>
        /// This int is a separate property from TimePeriodOfPasswordExpirationEnabled, and both are
        /// set independently.
        /// </summary>
        int TimePeriodOfPasswordExpiration { get; set; }

        bool AccentTimePeriodOfPasswordExpirationEnabled { get; set; }

        int AccentTimePeriodOfPasswordExpiration { get; set; }
    }
}
