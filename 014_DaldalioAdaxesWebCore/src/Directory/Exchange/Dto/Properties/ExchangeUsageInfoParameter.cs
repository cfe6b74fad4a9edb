/*
 * Wraps an ExchangeMailboxUsageInfo object with the shared warnings array from
 * ExchangeBaseParameter. The constructor stores the reference unchanged, so a null usage object
 * passes through, and the property can replace it later.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeUsageInfoParameter : ExchangeBaseParameter
    {
        #region private fields

        private ExchangeMailboxUsageInfo mailboxUsageInfo;

        #endregion private fields

        public ExchangeUsageInfoParameter(ExchangeMailboxUsageInfo mailboxUsageInfo, string[] warnings)
            : base(warnings)
        {
            this.mailboxUsageInfo = mailboxUsageInfo;
        }

        #region public properties

        public ExchangeMailboxUsageInfo MailboxUsageInfo
        {
            get => mailboxUsageInfo;
            set { mailboxUsageInfo = value; }
        }

        #endregion public properties
    }
}
