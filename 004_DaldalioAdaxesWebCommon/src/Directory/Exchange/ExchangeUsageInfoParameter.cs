/*
 * Pairs an ExchangeMailboxUsageInfo with the warnings array, which the constructor hands to
 * ExchangeBaseParameter. The usage object is stored as given without a null check and can be
 * replaced later through the setter.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Contains the information about storage usage for the specified mailbox.
    /// </summary>
    public class ExchangeUsageInfoParameter : ExchangeBaseParameter
    {
        ExchangeMailboxUsageInfo mailboxUsageInfo;
        public ExchangeUsageInfoParameter(ExchangeMailboxUsageInfo mailboxUsageInfo, string[] warnings) : base(warnings)
        {
            this.mailboxUsageInfo = mailboxUsageInfo;
        }

        public ExchangeMailboxUsageInfo MailboxUsageInfo
        {
            get { return mailboxUsageInfo; }
            set { mailboxUsageInfo = value; }
        }
    }
}
