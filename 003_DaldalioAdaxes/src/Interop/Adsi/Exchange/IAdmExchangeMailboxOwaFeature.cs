using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Interface to AdmExchangeMailboxOwaFeature: the Outlook on the web mailbox policy.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxOwaFeature : 
        IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// The OWA mailbox policy applied to the mailbox.
        /// </summary>
        IAdmObjectReference Policy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="Policy"/> property is enabled.
        /// </summary>
        bool PolicyModificationEnabled { get; set; }
    }
}
