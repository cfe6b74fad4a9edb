/*
 * Immutable holder for the options used when creating an Exchange mailbox: a custom alias with its
 * enable and hide flags, and a default mailbox database with its enable and hide flags.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange
{
    public class CreateExchangeMailboxSettings
    {
        private readonly bool customAliasEnabled;
        private readonly string customAlias;
        private readonly bool aliasHidden;

        private readonly bool defaultMailboxDBEnabled;
        private readonly Guid? defaultMailboxDBId;
        private readonly bool targetMailboxDBHidden;

        /// <summary>
        /// Stores every argument as given, with no validation. A customAlias or defaultMailboxDBId
        /// passed alongside a false enable flag is still kept and returned by its property.
        /// </summary>
        public CreateExchangeMailboxSettings(bool customAliasEnabled, string customAlias, bool aliasHidden, bool defaultMailboxDBEnabled, Guid? defaultMailboxDBId, bool targetMailboxDBHidden)
        {
            this.customAlias = customAlias;
            this.customAliasEnabled = customAliasEnabled;
            this.aliasHidden = aliasHidden;
            this.defaultMailboxDBEnabled = defaultMailboxDBEnabled;
            this.targetMailboxDBHidden = targetMailboxDBHidden;
            this.defaultMailboxDBId = defaultMailboxDBId;
        }

        public bool CustomAliasEnabled => customAliasEnabled;

        public string CustomAlias => customAlias;

        public bool AliasHidden => aliasHidden;

        public bool DefaultMailboxDBEnabled => defaultMailboxDBEnabled;

        public Guid? DefaultMailboxDBId => defaultMailboxDBId;

        public bool TargetMailboxDBHidden => targetMailboxDBHidden;
    }
}
