namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// Exchange tasks typically, from 3.12 version does not used as they were replaced by exchange wizards
    /// </summary>
    public enum ExcahngeTask
    {
        /// <summary>
        /// Create exchange mailbox
        /// </summary>
        CreateMailbox,

        /// <summary>
        /// Delete exchange mailbox
        /// </summary>
        DeleteMailbox,

        /// <summary>
        /// Mail enable contact
        /// </summary>
        MailEnable,

        /// <summary>
        /// Mail enable group
        /// </summary>
        GroupMailEnable,

        /// <summary>
        /// Mail disable contact
        /// </summary>
        MailDisable,

        /// <summary>
        /// Convert current object to user
        /// </summary>
        RemoveExchangeAttributes,

        /// <summary>
        /// Move exchange mailbox
        /// </summary>
        MoveMailbox,

        /// <summary>
        /// Edit exchange properties.
        /// </summary>
        EditExchangeProperties
    }
}
