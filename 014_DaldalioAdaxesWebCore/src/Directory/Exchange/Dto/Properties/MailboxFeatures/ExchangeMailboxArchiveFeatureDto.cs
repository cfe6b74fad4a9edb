using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>Stores Exchange Mailbox Archive feature parameters.</summary>
    public class ExchangeMailboxArchiveFeatureDto : ExchangeMailboxFeatureDto
    {
        /// <summary>Gets or sets the archive name.</summary>
        public string ArchiveName { get; set; }

        /// <summary>Gets or sets the warning quota (in kilobytes) for the archive.</summary>
        public NullableValueDto<long?> ArchiveWarningQuota { get; set; }

        /// <summary>Gets or sets the quota (in kilobytes) for the archive.</summary>
        public NullableValueDto<long?> ArchiveQuota { get; set; }

        /// <summary>Gets or sets the archive state.</summary>
        public ExchangeArchiveMailboxState State { get; set; }

        /// <summary>Gets the database name if an archive is present.</summary>
        public string DatabaseName { get; set; }

        /// <summary>Gets the archive size (read only).</summary>
        public long Size { get; set; }

        /// <summary>Gets the archive enable parameters.</summary>
        public ExchangeMailboxArchiveFeatureEnableParameters EnableParameters { get; set; }
    }
}
