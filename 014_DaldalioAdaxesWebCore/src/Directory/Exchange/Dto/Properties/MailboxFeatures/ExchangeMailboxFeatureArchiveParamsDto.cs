using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Parameters of an enabled archive; quotas and size in KB.
    /// </summary>
    public class ExchangeMailboxFeatureArchiveParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public string ArchiveName { get; set; }

        public long? WarningQuota { get; set; }

        public long? Quota { get; set; }

        public ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State { get; set; }

        public string DatabaseName { get; set; }

        public long Size { get; set; }
    }
}
