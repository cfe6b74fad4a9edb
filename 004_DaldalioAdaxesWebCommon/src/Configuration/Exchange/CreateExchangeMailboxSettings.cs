using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange
{
    /// <summary>
    /// Provides settings of Create Exchange Mailbox dialog
    /// </summary>
    [Serializable]
    public class CreateExchangeMailboxSettings
    {
        private readonly bool customAliasEnabled;
        /// <summary>
        /// Stored as given; no check links it to customAliasEnabled, so it may be null or empty
        /// while enabled.
        /// </summary>
        private readonly string customAlias;
        private readonly bool aliasHidden;
        private readonly bool defaultMailboxDBEnabled;
        /// <summary>
        /// Kept as a string and not parsed or checked here; it may be null while
        /// defaultMailboxDBEnabled is true.
        /// </summary>
        private readonly string defaultMailboxDBId;
        private readonly bool targetMailboxDBHidden;

        /// <summary>
        /// Initializes a new instance of the <see cref="Daldalio.Adaxes.Web.Common.Configuration.Exchange.CreateExchangeMailboxSettings" /> class.
        /// </summary>
        /// <param name="customAliasEnabled">A value specifying whether section Custom mailbox alias enabled or not</param>
        /// <param name="customAlias">A value Custom mailbox alias</param>
        /// <param name="aliasHidden">A value specifying whether field Custom mailbox alias hidden or not</param>
        /// <param name="defaultMailboxDBEnabled">A value specifying whether section Default Mailbox Database enabled or not</param>
        /// <param name="defaultMailboxDBId">A value Default Mailbox Database id</param>
        /// <param name="targetMailboxDBHidden">A value specifying whether field Target Mailbox Database hidden or not</param>
        public CreateExchangeMailboxSettings(bool customAliasEnabled, string customAlias,
            bool aliasHidden, bool defaultMailboxDBEnabled, string defaultMailboxDBId, bool targetMailboxDBHidden)
        {
            // Assignment order does not matter; every field is readonly and set once.
            this.customAlias = customAlias;
            this.customAliasEnabled = customAliasEnabled;
            this.aliasHidden = aliasHidden;
            this.defaultMailboxDBEnabled = defaultMailboxDBEnabled;
            this.targetMailboxDBHidden = targetMailboxDBHidden;
            this.defaultMailboxDBId = defaultMailboxDBId;
        }

        /// <summary>
        /// Gets the value specifying whether section Custom mailbox alias enabled or not
        /// </summary>
        public bool CustomAliasEnabled
        {
            get { return customAliasEnabled; }
        }
        
        /// <summary>
        /// Gets the value Custom mailbox alias
        /// </summary>
        public string CustomAlias
        {
            get { return customAlias; }
        }
        /// <summary>
        /// Gets the value specifying whether field Custom mailbox alias hidden or not
        /// </summary>
        public bool AliasHidden
        {
            get { return aliasHidden; }
        }
        /// <summary>
        /// Gets the value specifying whether section Default Mailbox Database enabled or not
        /// </summary>
        public bool DefaultMailboxDBEnabled
        {
            get { return defaultMailboxDBEnabled; }
        }
        /// <summary>
        /// Gets the value Default Mailbox Database id
        /// </summary>
        public string DefaultMailboxDBId
        {
            get { return defaultMailboxDBId; }
        }
        /// <summary>
        /// Gets the value specifying whether field Target Mailbox Database hidden or not
        /// </summary>
        public bool TargetMailboxDBHidden
        {
            get { return targetMailboxDBHidden; }
        }
    }
}
