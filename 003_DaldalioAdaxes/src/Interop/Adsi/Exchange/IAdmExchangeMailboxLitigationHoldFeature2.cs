using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Interface to AdmExchangeMailboxLitigationHoldFeature2.
    /// </summary>
    [ComVisible(true)]
    [Guid("BB3C9B12-907A-4828-A119-C89508807D66")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxLitigationHoldFeature2 :
        IAdmExchangeMailboxLitigationHoldFeature
    {
        /// <summary>
        /// The duration of the litigation hold.
        /// </summary>
        int DurationDays { get; set; }


        /// <summary>
        /// Whether modification to <see cref="DurationDays"/> property is enabled.
        /// </summary>
        bool DurationDaysModificationEnabled { get; set; }
    }
}
