/*
 * A property pattern item that holds the GUIDs of the allowed mailbox databases and the way one of
 * them is chosen.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto
{
    public class MailboxStoragePropertyPatternItemDto : PropertyPatternItemBaseDto
    {
        public Guid[] AllowedMailboxStorageDatabases { get; set; }
        public PropertyPatternMailboxStorageSelectionType MailboxStorageSelectionType { get; set; }
    }
}
