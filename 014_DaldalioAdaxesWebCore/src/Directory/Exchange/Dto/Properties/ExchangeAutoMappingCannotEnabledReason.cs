namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Provides reasons why auto-mapping Send As rights cannot be implicitly given to a mailbox.
    /// </summary>
    public enum ExchangeAutoMappingCannotEnabledReason
    {
        /// <summary>
        /// None of the reasons described by the enumerators are reached — auto-mapping can be applied.
        /// </summary>
        None,

        /// <summary>
        /// The object is a group, which does not have auto-mapping
        /// Send As rights enabled.
        /// </summary>
        GroupType,

        /// <summary>
        /// The object is not a mailbox, that is, does not have
        /// <c>msExchUserAccountControl</c> attribute set.
        /// </summary>
        NotMailboxEnabled
    }
}
