using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Interface to AdmExchangeMailboxActiveSyncFeature: the mobile device mailbox policy.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxActiveSyncFeature : 
        IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// The mobile device mailbox policy applied to the mailbox.
        /// </summary>
        IAdmObjectReference Policy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="Policy"/> property is enabled.
        /// </summary>
        bool PolicyModificationEnabled { get; set; }
    }
}
