using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Adds whether the e-mail address policy flag can be set for this recipient.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailParameters2 : 
        IAdmExchangeMailParameters
    {
        /// <summary>
        /// Whether EmailAddressPolicyEnabled is supported (not for Exchange Online unless the loaded data says so).
        /// </summary>
        bool IsEmailAddressPolicyEnabledSupported { get; }


        /// <summary>
        /// Throws when the loaded data recorded an error for setting the e-mail address policy flag.
        /// </summary>
        void EnsureEmailAddressPolicyEnabledCanBeSet();
    }
}
