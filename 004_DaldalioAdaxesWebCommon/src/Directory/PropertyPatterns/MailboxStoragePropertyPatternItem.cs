/*
 * Holds the mailbox storage settings that come from a property pattern: the allowed database GUIDs
 * and the storage selection type. Both are set once in the constructor and exposed read-only, and
 * the display-name list is handled by the base item.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	public class MailboxStoragePropertyPatternItem : PropertyPatternItem
	{
		public MailboxStoragePropertyPatternItem(Guid[] allowedMailboxStorageDatabases,
			Interop.Adsi.Exchange.ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType, string propertyPatternDisplayName) : base(propertyPatternDisplayName)
		{
			this.allowedMailboxStorageDatabases = allowedMailboxStorageDatabases;
			this.mailboxStorageSelectionType = mailboxStorageSelectionType;
		}

		/// <summary>
		/// May be null when the merger could not read a database list from the pattern entry.
		/// </summary>
		public Guid[] AllowedMailboxStorageDatabases { get { return allowedMailboxStorageDatabases; } }
		private Guid[] allowedMailboxStorageDatabases;

		public Interop.Adsi.Exchange.ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType { get { return mailboxStorageSelectionType; } }
		private Interop.Adsi.Exchange.ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType;
	}
}
