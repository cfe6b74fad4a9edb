/*
 * Carries a mailbox's automatic-reply configuration together with the warning strings kept by
 * ExchangeBaseParameter. The constructor stores both references as given, without null checks or
 * copying, and the property can swap the configuration later.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeAutomaticRepliesParameter : ExchangeBaseParameter
    {
        #region private fields

        /// <summary>
        /// Holds the reference passed to the constructor; null is accepted and returned unchanged
        /// by the getter.
        /// </summary>
        private ExchangeMailboxAutoReplyConfiguration autoReplyConfiguration;

        #endregion private fields

        public ExchangeAutomaticRepliesParameter(ExchangeMailboxAutoReplyConfiguration autoReplyConfiguration, string[] warnings)
            : base(warnings)
        {
            this.autoReplyConfiguration = autoReplyConfiguration;
        }

        #region public properties

        public ExchangeMailboxAutoReplyConfiguration AutoReplyConfiguration
        {
            get => autoReplyConfiguration;
            set { autoReplyConfiguration = value; }
        }

        #endregion public properties
    }
}
