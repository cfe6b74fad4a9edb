using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Interface to AdmExchangeMailboxRetentionHoldFeature: the period of the retention hold.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxRetentionHoldFeature : 
        IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// The start date of the retention hold (a date, or a value reference).
        /// </summary>
        object StartDate { get; set; }


        /// <summary>
        /// Whether modification to <see cref="StartDate"/> property is enabled.
        /// </summary>
        bool StartDateModificationEnabled { get; set; }


        /// <summary>
        /// The end date of the retention hold (a date, or a value reference).
        /// </summary>
        object EndDate { get; set; }


        /// <summary>
        /// Whether modification to <see cref="EndDate"/> property is enabled.
        /// </summary>
        bool EndDateModificationEnabled { get; set; }
    }
}
