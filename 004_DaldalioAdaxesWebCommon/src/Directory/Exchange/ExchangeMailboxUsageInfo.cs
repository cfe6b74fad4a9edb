using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Mailbox usage information structure.
    /// </summary>
    public class ExchangeMailboxUsageInfo
    {
        /// <summary>
        /// Last logon date.
        /// </summary>
        private DateTime? lastLogonDate;

        /// <summary>
        /// Last logon by user.
        /// </summary>
        private string lastLogonUserName;

        /// <summary>
        /// Mailbox size.
        /// </summary>
        private LargeInteger size;

        /// <summary>
        /// Total items count.
        /// </summary>
        private int totalItemCount;

        /// <summary>
        /// Issue warning quota value.
        /// </summary>
        private LargeInteger issueWarningQuota;

        /// <summary>
        /// Prohibit send quota value.
        /// </summary>
        private LargeInteger prohibitSendQuota;

        /// <summary>
        /// Gets or sets last logon date.
        /// </summary>
        /// <value>
        /// Last logon date.
        /// </value>
        public DateTime? LastLogonDate
        {
            // Null means no last logon date is known.
            get
            {
                return this.lastLogonDate;
            }

            set
            {
                this.lastLogonDate = value;
            }
        }

        /// <summary>
        /// Gets or sets last logon by user.
        /// </summary>
        /// <value>
        /// Last logon by user.
        /// </value>
        public string LastLogonUserName
        {
            get
            {
                return this.lastLogonUserName;
            }

            set
            {
                this.lastLogonUserName = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox size.
        /// </summary>
        /// <value>
        /// Mailbox size.
        /// </value>
        public LargeInteger Size
        {
            get
            {
                return this.size;
            }

            set
            {
                this.size = value;
            }
        }

        /// <summary>
        /// Gets or sets total items count.
        /// </summary>
        /// <value>
        /// Total items count.
        /// </value>
        public int TotalItemCount
        {
            get
            {
                return this.totalItemCount;
            }

            set
            {
                this.totalItemCount = value;
            }
        }

        /// <summary>
        /// Gets or sets issue warning quota value.
        /// </summary>
        /// <value>
        /// Issue warning quota value.
        /// </value>
        public LargeInteger IssueWarningQuota
        {
            get
            {
                return this.issueWarningQuota;
            }

            // These quota values are read-only snapshots for display and are not change-tracked,
            // unlike the ones in the storage quotas class.
            set
            {
                this.issueWarningQuota = value;
            }
        }

        /// <summary>
        /// Gets or sets prohibit send quota value.
        /// </summary>
        /// <value>
        /// Prohibit send quota value.
        /// </value>
        public LargeInteger ProhibitSendQuota
        {
            get
            {
                return this.prohibitSendQuota;
            }

            set
            {
                this.prohibitSendQuota = value;
            }
        }
    }
}
