using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Interface to AdmExchangeMailboxLitigationHoldFeature.
    /// </summary>
    [ComVisible(true)]
    [Guid("EF8289DD-FBDD-466A-835E-7BAAC2691A1F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxLitigationHoldFeature : 
        IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// The start date of the litigation hold.
        /// </summary>
        DateTime StartDate { get; }


        /// <summary>
        /// The owner of the litigation hold.
        /// </summary>
        string Owner { get; }


        /// <summary>
        /// The comment about discoverable items that are stored in the mailbox during the hold.
        /// </summary>
        string Comment { get; set; }


        /// <summary>
        /// Whether modification to <see cref="Comment"/> property is enabled.
        /// </summary>
        bool CommentModificationEnabled { get; set; }


        /// <summary>
        /// The URL for additional information about the hold.
        /// </summary>
        string Url { get; set; }


        /// <summary>
        /// Whether modification to <see cref="Url"/> property is enabled.
        /// </summary>
        bool UrlModificationEnabled { get; set; }        
    }
}
