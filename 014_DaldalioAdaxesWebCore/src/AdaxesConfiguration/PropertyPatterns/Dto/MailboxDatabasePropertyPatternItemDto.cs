namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto
{
    /// <summary>
    /// Information about mailbox database property pattern item.
    /// </summary>
    public class MailboxDatabasePropertyPatternItemDto : PropertyPatternItemBaseDto
    {
        /// <summary>
        /// Gets or sets the GUIDs of restricted databases for Mailbox Database pattern.
        /// </summary>
        public Guid[] AllowedDatabases { get; set; }

        /// <summary>
        /// Gets or sets the selection type.
        /// </summary>
        public MailboxDatabaseSelectionType SelectionType { get; set; }
    }
}
