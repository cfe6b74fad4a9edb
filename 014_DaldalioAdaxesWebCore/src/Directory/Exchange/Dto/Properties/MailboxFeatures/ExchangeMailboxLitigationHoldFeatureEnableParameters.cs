namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Represents parameters required to turn on the Exchange Mailbox Litigation Hold feature.
    /// </summary>
    public class ExchangeMailboxLitigationHoldFeatureEnableParameters
    {
        /// <summary>
        /// These fields are passed through unchanged; the 1024 character limit on the comment is
        /// not checked in this class.
        /// </summary>
        private string url;
        private string comment;
        /// <summary>
        /// Null, negative and zero are three distinct cases: unset, infinite duration, and a zero
        /// day duration.
        /// </summary>
        private int? durationDays;

        /// <summary>
        /// Gets or sets the comment stored in the mailbox for in-place hold.
        /// The maximum length is 1024 characters.
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// Gets or sets the free-form text stored with the Web page URL.
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Gets or sets the duration of the hold.
        /// Setting of a negative value leads to an infinite duration. Specifying a value of <see langword="0"/>
        /// results in a zero day duration.
        /// </summary>
        public int? DurationDays
        {
            get { return durationDays; }
            set { durationDays = value; }
        }
    }
}
