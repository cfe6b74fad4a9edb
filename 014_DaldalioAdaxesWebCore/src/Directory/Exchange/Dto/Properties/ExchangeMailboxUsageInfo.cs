/*
 * Holds usage figures for a mailbox: last logon time, size, item count and two quota limits. Each
 * is a plain property over a backing field with no validation. LastLogonDate and both quotas are
 * nullable, so they can be absent. Size and TotalItemCount default to zero when unset.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeMailboxUsageInfo
    {
        private DateTime? lastLogonDate;
        private long size;
        private int totalItemCount;
        private long? issueWarningQuota;
        private long? prohibitSendQuota;

        public DateTime? LastLogonDate
        {
            get { return lastLogonDate; }
            set { lastLogonDate = value; }
        }

        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        public int TotalItemCount
        {
            get { return totalItemCount; }
            set { totalItemCount = value; }
        }

        public long? IssueWarningQuota
        {
            get { return issueWarningQuota; }
            set { issueWarningQuota = value; }
        }

        public long? ProhibitSendQuota
        {
            get { return prohibitSendQuota; }
            set { prohibitSendQuota = value; }
        }
    }
}
