using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// COM-visible archive feature. Each settable value is paired with a ModificationEnabled flag
    /// that states whether changing it is allowed.
    /// </summary>
    [ComVisible(true)]
    [Guid("A751D30A-3E6E-4158-82E5-F533500FF7F5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxArchiveFeature :
           IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// Archive name to use for auto-generation or to set explicitly.
        /// </summary>
        string ArchiveName { get; set; }


        /// <summary>
        /// Whether modification to <see cref="ArchiveName"/> property is enabled.
        /// </summary>
        bool ArchiveNameModificationEnabled { get; set; }


        /// <summary>
        /// Quota for Warning.
        /// </summary>
        IAdmByteQuantifiedSize ArchiveWarningQuota { get; set; }


        /// <summary>
        /// Whether modification to <see cref="ArchiveWarningQuota"/> property is enabled.
        /// </summary>
        bool ArchiveWarningQuotaModificationEnabled { get; set; }


        /// <summary>
        /// Quota.
        /// </summary>
        IAdmByteQuantifiedSize ArchiveQuota { get; set; }


        /// <summary>
        /// Whether modification to <see cref="ArchiveQuota"/> property is enabled.
        /// </summary>
        bool ArchiveQuotaModificationEnabled { get; set; }


        /// <summary>
        /// Identifies archive state.
        /// </summary>
        ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State { get; }


        /// <summary>
        /// Name of database, where the archive is located.
        /// </summary>
        string DatabaseName { get; }


        /// <summary>
        /// Current archive usage info.
        /// </summary>
        IAdmByteQuantifiedSize Size { get; }
    }
}
